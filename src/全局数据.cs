/*
 * Holds the server's in-memory state as static fields: the user list, the stock list and the
 * shared lock object. 初始化 must run before the service opens. It creates the collections, adds a
 * user named test and seeds the stocks, then starts t_随机生成股票价格 on a pool thread. That loop and the
 * service methods change the same lists, so both use lock on 股票价格锁. In this code the Mutex
 * instance serves only as the target of those lock statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace 模拟服务端
{
    public class 全局数据
    {
        public static List<User> 用户s;
        public static List<Stock> 股票s;           //预置的股票信息，比较简单明了
        public static Mutex 股票价格锁;

        //初始化全局数据
        public static void 初始化()
        {
            // Assigning fresh lists here means every call starts from the seeded state and drops
            // whatever was added before.
            用户s = new List<User>();
            股票s = new List<Stock>();                      //预置的股票信息，比较简单明了
            股票价格锁 = new Mutex();


            //初始化预置的股票信息
            //为确保登陆信息稳定，先手动添加一个test用户
            用户s.Add(new User("test", "123"));

            //方便起见，直接从代码初始化股票（做成一个单独的函数，可维护性更好）
            初始化股票();

            //开启随机生成股票价格的进程
            Action t = t_随机生成股票价格;
            t.BeginInvoke(null, null);


        }

        /// <summary>
        /// Each stock starts with a one-entry price history holding the seeded price. Codes must
        /// stay distinct, because the service finds stocks with Single and SingleOrDefault.
        /// </summary>
        static void 初始化股票()
        {
            //工商银行 4.74
            股票s.Add(new Stock("601398", "工商银行", 4.74));

            //贵州茅台 1701.00
            股票s.Add(new Stock("600519", "贵州茅台", 1701.00));

            //恒瑞医药 48.06
            股票s.Add(new Stock("600276", "恒瑞医药", 48.06));

            //万华化学 86.72
            股票s.Add(new Stock("600309", "万华化学", 86.72));

            //上海机场 47.37
            股票s.Add(new Stock("600009", "上海机场", 47.37));

            //海天味业 63.98
            股票s.Add(new Stock("603288", "海天味业", 63.98));

            //保利发展 12.83
            股票s.Add(new Stock("600048", "保利发展", 12.83));

            //海螺水泥 25.6
            股票s.Add(new Stock("600585", "海螺水泥", 25.6));

            //中国石化 6.09
            股票s.Add(new Stock("600028", "中国石化", 6.09));

            //用友网络 19.43
            股票s.Add(new Stock("600588", "用友网络", 19.43));

            //泰格医药 86.81
            股票s.Add(new Stock("300347", "泰格医药", 86.81));

            //宁德时代 224.09
            股票s.Add(new Stock("300750", "宁德时代", 224.09));

            //东方财富 15.10
            股票s.Add(new Stock("300059", "东方财富", 15.10));

            //机器人 15.30
            股票s.Add(new Stock("300024", "机器人", 15.30));

            //温氏股份 17.28
            股票s.Add(new Stock("300498", "温氏股份", 17.28));

            //迈瑞医疗 314.71
            股票s.Add(new Stock("300760", "迈瑞医疗", 314.71));

            //爱尔眼科 28.27
            股票s.Add(new Stock("300015", "爱尔眼科", 28.27));

            //三六五网 13.33
            股票s.Add(new Stock("300295", "三六五网", 13.33));

            //朗玛信息 19.55
            股票s.Add(new Stock("300288", "朗玛信息", 19.55));

            //神州泰岳 10.87
            股票s.Add(new Stock("300002", "神州泰岳", 10.87));

            //华侨城A 4.71
            股票s.Add(new Stock("000069", "华侨城A", 4.71));

            //涪陵榨菜 23.97
            股票s.Add(new Stock("002507", "涪陵榨菜", 23.97));

            //牧原股份 42.84
            股票s.Add(new Stock("002714", "牧原股份", 42.84));

            //格力电器 34.34
            股票s.Add(new Stock("000651", "格力电器", 34.34));

            //五粮液 168.20
            股票s.Add(new Stock("000858", "五粮液", 168.20));

            //海康威视 34.95
            股票s.Add(new Stock("002415", "海康威视", 34.95));

            //中航光电 43.12
            股票s.Add(new Stock("002179", "中航光电", 43.12));

            //广发证券 15.02
            股票s.Add(new Stock("000776", "广发证券", 15.02));

            //中顺洁柔 12.07
            股票s.Add(new Stock("002511", "中顺洁柔", 12.07));

            //华兰生物 22.03
            股票s.Add(new Stock("002007", "华兰生物", 22.03));

        }

        /// <summary>
        /// Runs forever: every five seconds, while holding the shared lock, it appends one new
        /// price to every stock.
        /// </summary>
        static void t_随机生成股票价格()
        {
            double last;
            Random r = new Random();
            while (true)
            {
                Thread.Sleep(5000);
                //仅当存在股票i 才生成价格
                lock (股票价格锁)
                {
                    foreach (Stock i in 股票s)
                    {
                        // The step is based on Price.First(), the seeded price, not the latest
                        // entry. Each new price is therefore drawn inside a fixed band around the
                        // seed rather than building on the previous one.
                        last = i.Price.First();
                        // Codes starting with 3 or 0 draw a rate from 0 to 0.199, and the others
                        // from 0 to 0.099. Example: 601398 at 4.74 gives a dif of at most 4.74 ×
                        // 0.099 ≈ 0.469.
                        var range = (i.Code.StartsWith("3") || i.Code.StartsWith("0")) ? 200 : 100;
                        var rp = r.Next(range) * 0.001;
                        var dif = last * rp;

                        // r.Next(100) returns 0 to 99, so the price rises on 49 of 100 values and
                        // falls on 51.
                        var newprice = r.Next(100) > 50 ? last + dif : last - dif;

                        // Rounds to two decimals through a string round trip. In the 4.74 example,
                        // the extreme results become 5.21 and 4.27.
                        var newprice2 = Convert.ToDouble(newprice.ToString("0.00"));                             //只保留小数点后两位
                        i.Price.Add(newprice2);
                    }
                }
            }
        }

    }
}
