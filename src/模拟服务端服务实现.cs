/*
 * Implements the web operations over the shared state in 全局数据. ConcurrencyMode.Multiple lets WCF
 * run requests in parallel. For that reason regist, trade and the price, holdings and history
 * queries do their reads or writes inside lock on 全局数据.股票价格锁, the same lock the price generator
 * holds while appending. Each operation first adds Access-Control-Allow-Origin: * to its reply, so
 * browser pages from other origins can call it. trade validates an order, derives a fill price
 * from the latest price and then updates the user's cash and holdings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;



namespace 模拟服务端
{
    [System.ServiceModel.ServiceBehavior(ConcurrencyMode=ConcurrencyMode.Multiple)]
    public class 模拟服务端服务实现 : 模拟服务端服务接口
    {

        //注册方法
        public bool regist(string UserName, string PWD)
        {
            // WebOperationContext.Current belongs to the current request, so the header is added
            // only to this reply.
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            lock (全局数据.股票价格锁)
            {
                //检查数据合法性
                if (string.IsNullOrEmpty(UserName)) return false;
                // Names are compared with case-sensitive Equals. This uniqueness check is what
                // lets login and the later lookups use Single.
                if (全局数据.用户s.Exists(m => m.UserName.Equals(UserName))) return false;

                //再添加
                全局数据.用户s.Add(new User(UserName, PWD));
                return true;
            }

        }

        //登陆方法
        public bool login(string UserName, string PWD)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            //检查数据合法性
            try
            {
                // Single throws when no user matches both name and password, and the catch turns
                // that into false.
                var user=全局数据.用户s.Single(m => m.UserName.Equals(UserName) && m.PWD.Equals(PWD));
                return true;
            }
            catch { return false; }
        }

        //登出方法
        public bool logout(string UserName)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");


            // No session state is kept, so logout only returns true.
            return true;
        }


        //获取证券代码
        public List<RTStockPrice> getMarketPrice()
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");


            //创建从 Stock泛型集合 到 RTStockPrice泛型集合 的映射关系
            var result = new List<RTStockPrice>();

            lock(全局数据.股票价格锁)
            {
                // Takes the latest price of each stock, in seed order, while holding the lock, so
                // the generator cannot append during the read.
                result=
                    (from m in 全局数据.股票s
                        select new RTStockPrice(m.Code,m.Name,m.Price.Last())
                    ).ToList();
            }
            return result;
        }

        //获取实时价格
        public List<double> getStockPrice(string Code)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");


            var result = new List<double>();
            lock(全局数据.股票价格锁)
                result = 全局数据.股票s.SingleOrDefault(m => m.Code.Equals(Code))?.Price.ToList() ?? result;
            return result;
        }

        //交易方法
        public TradeState trade(string UserName, string Code, TradeDirection Direction, double Price, int Amount)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            // Built before validation so that it carries the submitted price and amount. It is
            // stored only if the checks below pass.
            var record = new TradeRecord(Code, Direction, Price, Amount);

            lock (全局数据.股票价格锁)
            {
                //检查交易合法性
                //1-0 检查用户名和股票代码是否存在
                if (全局数据.用户s.Count == 0) return TradeState.Error;
                if (全局数据.用户s.Find(m => m.UserName.Equals(UserName)) == null) return TradeState.Error;
                if (全局数据.股票s.Find(m => m.Code.Equals(Code)) == null) return TradeState.Error;
                if (Amount <= 0) return TradeState.Error;
                //1-1 获取交易对象
                var user = 全局数据.用户s.Single(m => m.UserName.Equals(UserName));
                var stock = 全局数据.股票s.Single(m => m.Code.Equals(Code));
                //1-2 计算股票涨跌幅
                var yesterday = stock.Price.Last();
                // The allowed band is ±20% of the latest price for codes starting with 3 or 0, and
                // ±10% otherwise. Example: a 6-prefixed code at 50.00 gives maxprice 5.00 and a
                // band of 45.00 to 55.00.
                var range = (stock.Code.StartsWith("3") || stock.Code.StartsWith("0")) ? 0.2 : 0.1;
                var maxprice=yesterday*range;
                //1-3 生成实际成交价格
                var r = new Random();
                // r.Next(91, 101) returns 91 to 100, so the fill price is 91% to 100% of the
                // latest price, then clamped to the band. At 50.00 it lands between 45.50 and
                // 50.00.
                var realprice = stock.Price.Last() * r.Next(91, 101) / 100.0;
                if (realprice > yesterday + maxprice)
                    realprice = yesterday + maxprice;
                if (realprice < yesterday - maxprice)
                    realprice = yesterday - maxprice;
                //2 检查股票价格是否合法
                if (Price > yesterday + maxprice || Price < yesterday - maxprice)
                {
                    //非法股票报单
                    record.State = TradeState.ScrapBill;
                }
                else
                {
                    //合法报单
                    //3 根据市场情况交易
                    //3-1 买入，并且报价低于市场价格
                    if (Direction == TradeDirection.Buy)
                    {
                        // A buy priced below the latest market price is only recorded as
                        // entrusted, and cash and holdings do not change.
                        if (Price < stock.Price.Last())
                        {
                            record.State = TradeState.EntrustSucceed;           //委托
                        }
                        else
                        {
                            //3-2 成交买入
                            //检查账户余额
                            if (user.Balance < realprice * Amount)
                            {
                                // The cash check uses the fill price, not the submitted Price. For
                                // example, buying 100 at a quote of 55.00 with a fill of 47.00
                                // needs 4,700.
                                record.State = TradeState.BalanceInsufficient;
                            }
                            else
                            {
                                record.KnockPrice = realprice;
                                user.Balance -= record.KnockPrice * Amount;                  //修改个人的资金余额
                                if (user.Inventory.Keys.Contains(Code))
                                    user.Inventory[Code] += Amount;
                                else
                                    user.Inventory.Add(Code, Amount);                       //修改个人的股票持仓
                                record.State = TradeState.TradeSucceed;
                            }
                        }
                    }
                    //4 卖出，并且报价高于市场价格
                    if (Direction == TradeDirection.Sell)
                    {
                        // Holdings are checked first, so a seller without enough shares gets
                        // PositionInsufficient even when the quote would only have been entrusted.
                        if (!user.Inventory.Keys.Contains(Code) || Amount > user.Inventory[Code])
                        {
                            record.State = TradeState.PositionInsufficient;
                        }
                        else
                        {
                            // A sell quoted above the latest price is only entrusted. Otherwise it
                            // fills at realprice, which is never above the latest price.
                            if (Price > stock.Price.Last())
                                record.State = TradeState.EntrustSucceed;           //委托
                            else
                            {
                                //成交卖出
                                record.KnockPrice = realprice;
                                user.Balance += record.KnockPrice * Amount;             //修改个人的资金余额
                                user.Inventory[Code] -= Amount;
                                // Removing zero counts keeps the dictionary to codes actually
                                // held, which is what getInventory returns.
                                if(user.Inventory[Code]==0)
                                    user.Inventory.Remove(Code);//修改个人的股票持仓
                                record.State = TradeState.TradeSucceed;
                            }
                        }
                    }
                }

                // Every order that passed the early checks is logged, whatever its final State.
                user.Record.Add(record);
                return record.State;
            }
        }

        //查询持仓
        public Dictionary<string, int> getInventory(string UserName)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
            
            // An unknown name makes Single throw here, and the exception leaves the operation. A
            // copy is returned so the reply is serialized from a snapshot rather than the live
            // dictionary.
            var user = 全局数据.用户s.Single(m => m.UserName.Equals(UserName));
            lock (全局数据.股票价格锁)
                return new Dictionary<string, int>(user.Inventory);
        }

        //查询交易历史
        public List<TradeRecord> getTradeRecord(string UserName)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            // Same lookup as getInventory. ToList copies the records while the lock is held.
            var user = 全局数据.用户s.Single(m => m.UserName.Equals(UserName));
            lock (全局数据.股票价格锁)
                return user.Record.ToList();
        }

        //查询账户余额
        public double getBalance(string UserName)
        {
            var ctx = WebOperationContext.Current;
            ctx.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            try
            {
                var user = 全局数据.用户s.Single(m => m.UserName.Equals(UserName));
                return user.Balance;
            }
            catch
            {
                // -1 marks a name with no matching user. trade never lets the balance go below
                // zero, so a real balance cannot be negative.
                return -1;
            }

        }
    }
}
