/*
 * Declares the service contract as JSON over HTTP POST, with one UriTemplate path per operation
 * relative to the endpoint's base address. WrappedRequest means each request body is a JSON object
 * whose member names match the parameter names, for example {"UserName":"test","PWD":"123"} for
 * login. Replies are the bare JSON value, such as true or a number. trade takes Direction as an
 * enum and answers with a TradeState, and getBalance answers -1 for an unknown user. The user
 * operations handle accounts and cash, and the business operations return prices, place orders and
 * report holdings and history.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace 模拟服务端
{
    /// <summary>
    /// 模拟服务端服务实现 implements this contract, and 主窗口 hosts it through ServiceHost. Parameter names
    /// here must match the JSON member names that clients send.
    /// </summary>
    [ServiceContract]
    public interface 模拟服务端服务接口
    {
        #region 用户相关
        //用户注册
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "regist")]
        bool regist(string UserName,string PWD);

        //用户登陆
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "login")]
        bool login(string UserName,string PWD);

        //用户登出
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "logout")]
        bool logout(string UserName);

        //查询账户余额
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "getBalance")]
        double getBalance(string UserName);

        #endregion

        #region 业务处理相关
        //获取股票代码
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "getMarketPrice")]
        List<RTStockPrice> getMarketPrice();

        //获取股票实时价格
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "getStockPrice")]
        List<double> getStockPrice(string Code);

        //买入股票
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "trade")]
        TradeState trade(string UserName, string Code,TradeDirection Direction, double Price, int Amount);

        //查询持仓
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "getInventory")]
        Dictionary<string, int> getInventory(string UserName);

        //查询交易历史
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "getTradeRecord")]
        List<TradeRecord> getTradeRecord(string UserName);

        #endregion
    }



}
