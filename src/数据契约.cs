/*
 * Defines the types the service returns or keeps in memory. Users carry cash, holdings and a trade
 * history, and stocks carry a price history. There is also a per-stock price snapshot, a trade
 * record and the two enums used for trade direction and trade result. DataContract and DataMember
 * mark which types and members are serialized.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace 模拟服务端
{
    //关于DataContract和DataMember：
    //使用 DataContract 显式定义可序列化的类型
    //使用 DataMember 将类型的成员标识为可序列化成员
    //所有可序列化的类型都应使用这俩玩意儿来声明。

    /// <summary>
    /// 用户
    /// </summary>
    [DataContract]
    public class User
    {
        [DataMember]
        public String UserName { get; set; }                    //用户名
        [DataMember]
        public String PWD { get; set; }                         //密码
        [DataMember]
        public Dictionary<string, int> Inventory { get; set; }  //库存
        [DataMember]
        public List<TradeRecord> Record { get; set; }           //交易记录
        [DataMember]
        public double Balance { get; set; }                     //余额

        public User(string username, string pwd)
        {
            UserName = username;
            PWD = pwd;
            // Inventory maps a stock code to shares held. trade removes a key once its count
            // reaches zero.
            Inventory = new Dictionary<string, int>();
            Record = new List<TradeRecord>();
            // Every new account, including the seeded test user, starts with 1,000,000 in cash.
            Balance = 1000000;
        }
    }

    /// <summary>
    /// 股票信息
    /// </summary>
    [DataContract]
    public class Stock
    {
        public String Code { get; set; }            //代码
        public String Name { get; set; }            //名称
        public List<double> Price { get; set; }     //价格

        public Stock(string code, string name, double price)
        {
            Code = code;
            Name = name;
            // Price is a growing history. Index 0 is the seeded price, which the generator uses as
            // its base, and the last entry is the current market price the service reads.
            Price = new List<double> { price };
        }
    }

    /// <summary>
    /// 股票实时价格
    /// </summary>
    [DataContract]
    public class RTStockPrice
    {
        [DataMember]
        public String Code { get; set; }            //代码
        [DataMember]
        public String Name { get; set; }            //名称
        [DataMember]
        public double Price { get; set; }           //价格

        public RTStockPrice(string code, string name, double price)
        {
            Code = code;
            Name = name;
            Price = price;
        }
    }

    /// <summary>
    /// 交易记录
    /// </summary>
    [DataContract]
    public class TradeRecord
    {
        [DataMember]
        public String No { get; set; }                 //记录编号
        [DataMember]
        public String Code { get; set; }               //交易的股票代码
        [DataMember]
        public TradeDirection Direction { get; set; }  //交易方向
        [DataMember]
        public double Price { get; set; }              //报价
        [DataMember]
        public Int32 Amount { get; set; }              //交易量
        [DataMember]
        public double KnockPrice { get; set; }         //成交价
        [DataMember]
        public TradeState State { get; set; }          //报单状态
        [DataMember]
        public String TradeTime { get; set; }          //报单时间

        public TradeRecord(string code, TradeDirection direction, double price, int amount)
        {
            // No is a fresh GUID string, so each record is distinct. KnockPrice stays 0 and State
            // stays Error (0) until trade assigns them.
            No = Guid.NewGuid().ToString();
            Code = code;
            Direction = direction;
            Price = price;
            Amount = amount;
            // Local server time, formatted year first so the strings sort in time order.
            TradeTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    /// <summary>
    /// 交易方向
    /// </summary>
    [DataContract]
    public enum TradeDirection
    {
        /// <summary>
        /// Buy is 0 and Sell is 1 by declaration order.
        /// </summary>
        Buy,
        Sell
    }

    /// <summary>
    /// 交易状态
    /// </summary>
    [DataContract]
    public enum TradeState
    {
        /// <summary>
        /// The explicit values fix the numbers clients receive. Error is also the default State of
        /// a newly built TradeRecord.
        /// </summary>
        Error=0,                    //非法报单
        EntrustSucceed=1,           //委托成功
        TradeSucceed=2,             //交易成功
        ScrapBill=3,                //非法报单
        BalanceInsufficient=4,      //账户资金不足
        PositionInsufficient=5      //股票数量不足
    }
}
