/*
 * Declares the WCF contract that a web host exposes as nine HTTP GET operations, each answering in
 * JSON. Since no UriTemplate is given, parameters arrive in the query string under their own
 * names. Calls keyed by username cover accounts, holdings, trade history and balance, and calls
 * keyed by stock code cover prices and orders.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace 模拟服务端
{
    /// <summary>
    /// Clients build query strings from these parameter names, so renaming a parameter changes the
    /// URL they must send.
    /// </summary>
    [ServiceContract]
    public interface 模拟服务端服务接口
    {
        /// <summary>
        /// WrappedRequest affects only a request body, which GET lacks, so the response stays bare:
        /// a plain JSON true or false.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        bool regist(string username, string pwd);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        bool login(string username, string pwd);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        bool logout(string username);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        List<RTStockPrice> getMarketPrice();

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        List<double> getStockPrice(string code);

        /// <summary>
        /// direction is read from query text as a TradeDirection name or number.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        TradeState trade(string username, string code, TradeDirection direction, double price, int amount);

        /// <summary>
        /// The JSON serializer writes this dictionary as an array of Key/Value objects, not as one
        /// JSON object.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        Dictionary<string, int> getInventory(string username);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        List<TradeRecord> getTradeRecord(string username);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        double getBalance(string username);
    }
}
