/*
 * Runs end-to-end xUnit tests against the simulated trading server over HTTP. The 服务进程 fixture
 * starts the built executable under mono once and waits until getMarketPrice answers. It kills the
 * process on Dispose. Tests call endpoints through the static 调用 helper, and 查询 parses the replies
 * as JSON. All tests share one server and its state, so most create a fresh GUID-named user
 * through 新用户 instead of relying on test order. Orders go through 报单, which prices from the latest
 * history value and can retry once when the server's price thread adds a price.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace 模拟服务端.测试
{
    //整个测试只启动一次程序：像用户那样用 mono 运行生成的 模拟服务端.exe，结束后关掉它
    public class 服务进程 : IDisposable
    {
        /// <summary>
        /// Endpoint names are appended directly to this address, so the trailing slash is what
        /// separates them from the port.
        /// </summary>
        public const string 地址 = "http://localhost:8733/";
        readonly Process 进程;

        public 服务进程()
        {
            //tests/bin/<配置>/net48 → src/bin/<配置>/net48
            var 目录 = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Four Parent steps climb from net48 past <config>, bin and tests to the root; the
            // config and framework folder names are then reused under src/bin.
            var exe = Path.Combine(目录.Parent.Parent.Parent.Parent.FullName, "src", "bin", 目录.Parent.Name, 目录.Name, "模拟服务端.exe");
            // The exe path is quoted so a path containing spaces reaches mono as one argument.
            进程 = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            // At most 60 attempts with 500 ms pauses, so startup gets roughly 30 seconds plus
            // request time.
            for (int i = 0; i < 60; i++)
            {
                try
                {
                    调用("getMarketPrice");
                    return;
                }
                catch (WebException)
                {
                    // Only WebException, such as a refused connection while the server is still
                    // starting, leads to another attempt; any other exception leaves the
                    // constructor at once.
                    Thread.Sleep(500);
                }
            }
            throw new Exception("服务没有应答");
        }

        public static string 调用(string 操作)
        {
            // UTF-8 decoding keeps Chinese text in the JSON, such as the stock name checked below,
            // intact.
            using (var c = new WebClient { Encoding = Encoding.UTF8 })
                return c.DownloadString(地址 + 操作);
        }

        public void Dispose()
        {
            进程.Kill();
        }
    }

    /// <summary>
    /// As a class fixture, a single 服务进程 is created before these tests and disposed after all of
    /// them, so they all talk to the same process.
    /// </summary>
    public class 模拟服务端测试 : IClassFixture<服务进程>
    {
        const string 茅台 = "600519";

        static JToken 查询(string 操作)
        {
            return JToken.Parse(服务进程.调用(操作));
        }

        static string 新用户()
        {
            // Format "N" gives 32 hex digits with no hyphens, a unique name that needs no URL
            // escaping.
            var 名 = "u" + Guid.NewGuid().ToString("N");
            Assert.True((bool)查询("regist?username=" + 名 + "&pwd=pw"));
            return 名;
        }

        //以最新价乘以倍数报单；若结果不是预期，而报单前后价格线程恰好加了新价格，就再试一次
        static int 报单(string 用户, string 方向, double 倍数, int 数量, int 预期)
        {
            // The loop runs at most twice, because the condition below returns unconditionally
            // when i is 1.
            for (int i = 0; ; i++)
            {
                var 历史 = 查询("getStockPrice?code=" + 茅台);
                // For example, a last price of 1701 with multiplier 1.5 gives 2551.5; the
                // invariant culture keeps the dot as the decimal separator in the query.
                var 价格 = Math.Round((double)历史.Last() * 倍数, 2).ToString(CultureInfo.InvariantCulture);
                var 状态 = (int)查询("trade?username=" + 用户 + "&code=" + 茅台 + "&direction=" + 方向 + "&price=" + 价格 + "&amount=" + 数量);
                // A retry happens only on a mismatch while the history grew during the call, which
                // means the order was priced against a stale value.
                if (状态 == 预期 || i == 1 || 查询("getStockPrice?code=" + 茅台).Count() == 历史.Count())
                    return 状态;
            }
        }

        #region 每个作业一个测试

        [Fact]
        public void 启动后服务应答且带跨域头()
        {
            using (var c = new WebClient())
            {
                // The preset user "test" is read as a raw body, so the balance must serialize as
                // the bare integer text.
                Assert.Equal("1000000", c.DownloadString(服务进程.地址 + "getBalance?username=test"));
                Assert.Equal("*", c.ResponseHeaders["Access-Control-Allow-Origin"]);
            }
        }

        [Fact]
        public void 注册新用户()
        {
            Assert.True((bool)查询("regist?username=" + Guid.NewGuid().ToString("N") + "&pwd=pw"));
        }

        [Fact]
        public void 登录与登出()
        {
            var 用户 = 新用户();
            Assert.True((bool)查询("login?username=" + 用户 + "&pwd=pw"));
            Assert.True((bool)查询("logout?username=" + 用户));
        }

        [Fact]
        public void 新用户余额为一百万()
        {
            Assert.Equal(1000000, (double)查询("getBalance?username=" + 新用户()));
        }

        [Fact]
        public void 行情有三十只股票()
        {
            var 行情 = (JArray)查询("getMarketPrice");
            Assert.Equal(30, 行情.Count);
            Assert.Equal(30, 行情.Select(m => (string)m["Code"]).Distinct().Count());
            Assert.Contains(行情, m => (string)m["Code"] == 茅台 && (string)m["Name"] == "贵州茅台" && (double)m["Price"] > 0);
        }

        [Fact]
        public void 价格历史从预置价格开始()
        {
            Assert.Equal(1701.0, (double)查询("getStockPrice?code=" + 茅台).First());
        }

        [Fact]
        public void 以市价买入成交()
        {
            Assert.Equal(2, 报单(新用户(), "Buy", 1, 10, 2));
        }

        [Fact]
        public void 买入后持仓()
        {
            var 用户 = 新用户();
            Assert.Equal(2, 报单(用户, "Buy", 1, 10, 2));
            // The raw JSON is compared exactly: holdings serialize as Key/Value pairs of stock
            // code and share count.
            Assert.Equal("[{\"Key\":\"600519\",\"Value\":10}]", 服务进程.调用("getInventory?username=" + 用户));
        }

        [Fact]
        public void 买入后交易历史()
        {
            var 用户 = 新用户();
            Assert.Equal(2, 报单(用户, "Buy", 1, 10, 2));
            var 记录 = 查询("getTradeRecord?username=" + 用户).Last();
            Assert.Equal(茅台, (string)记录["Code"]);
            // The request sends direction by name ("Buy"), but the record serializes it as the
            // number 0.
            Assert.Equal(0, (int)记录["Direction"]);
            Assert.Equal(10, (int)记录["Amount"]);
            Assert.Equal(2, (int)记录["State"]);
            Assert.True((double)记录["Price"] > 0 && (double)记录["KnockPrice"] > 0);
            Assert.False(string.IsNullOrEmpty((string)记录["No"]));
            // ParseExact throws on any other format, which fails the test without an explicit
            // assertion.
            DateTime.ParseExact((string)记录["TradeTime"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        #endregion

        #region 作业所依赖的规则

        [Fact]
        public void 注册拒绝空名与重名()
        {
            Assert.False((bool)查询("regist?username=&pwd=pw"));
            // "test" already exists, so registration fails whatever password is given.
            Assert.False((bool)查询("regist?username=test&pwd=x"));
        }

        [Fact]
        public void 登录拒绝错误密码()
        {
            Assert.False((bool)查询("login?username=" + 新用户() + "&pwd=wrong"));
        }

        [Fact]
        public void 未知用户余额为负一()
        {
            Assert.Equal(-1, (double)查询("getBalance?username=" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void 未知代码价格历史为空()
        {
            Assert.Empty(查询("getStockPrice?code=999999"));
        }

        [Fact]
        public void 各种报单状态()
        {
            var 用户 = 新用户();
            // Status codes as these assertions use them: 0 invalid request, 1 pending order, 2
            // filled, 3 outside the price limit, 4 insufficient funds, 5 no or too few shares.
            Assert.Equal(3, 报单(用户, "Buy", 1.5, 10, 3));         //超出涨跌幅
            Assert.Equal(5, 报单(用户, "Sell", 1, 10, 5));          //没有持仓
            // At about 1701 per share, 100000 shares cost about 170 million, far above the 1000000
            // starting balance.
            Assert.Equal(4, 报单(用户, "Buy", 1, 100000, 4));       //资金不足
            Assert.Equal(1, 报单(用户, "Buy", 0.97, 10, 1));        //低于市价买入：委托（再试前若恰好成交，持仓会多出来）
            Assert.Equal(2, 报单(用户, "Buy", 1, 10, 2));
            // The actual holding is read because the pending 0.97 order may have filled, making it
            // more than 10.
            var 持仓 = (int)查询("getInventory?username=" + 用户)[0]["Value"];
            Assert.Equal(5, 报单(用户, "Sell", 1, 持仓 + 1, 5));    //持仓不足
            Assert.Equal(1, 报单(用户, "Sell", 1.03, 10, 1));       //高于市价卖出：委托
            // These three requests bypass 报单: an unknown user, an unknown code and a zero amount
            // each give 0.
            Assert.Equal(0, (int)查询("trade?username=nobody" + Guid.NewGuid().ToString("N") + "&code=600519&direction=Buy&price=1701&amount=10"));
            Assert.Equal(0, (int)查询("trade?username=" + 用户 + "&code=999999&direction=Buy&price=1701&amount=10"));
            Assert.Equal(0, (int)查询("trade?username=" + 用户 + "&code=600519&direction=Buy&price=1701&amount=0"));
        }

        [Fact]
        public void 买入再卖出改变余额与持仓()
        {
            var 用户 = 新用户();
            Assert.Equal(2, 报单(用户, "Buy", 1, 10, 2));
            var 买价 = (double)查询("getTradeRecord?username=" + 用户).Last()["KnockPrice"];
            // The third argument compares to 6 decimal places; for example, a fill at 1701 leaves
            // 1000000 - 17010 = 982990.
            Assert.Equal(1000000 - 买价 * 10, (double)查询("getBalance?username=" + 用户), 6);

            Assert.Equal(2, 报单(用户, "Sell", 1, 10, 2));
            var 卖价 = (double)查询("getTradeRecord?username=" + 用户).Last()["KnockPrice"];
            Assert.Equal(1000000 - 买价 * 10 + 卖价 * 10, (double)查询("getBalance?username=" + 用户), 6);
            // Selling all 10 shares removes the entry instead of leaving a zero count.
            Assert.Empty(查询("getInventory?username=" + 用户));
        }

        [Fact]
        public void 价格线程每五秒给每只股票加一个价格()
        {
            var 计时 = new Stopwatch();
            // The first pass only lines up with a price tick; the second measures the time between
            // two consecutive ticks.
            for (int 次 = 0; 次 < 2; 次++)
            {
                //等到下一次加价格
                var n = 查询("getStockPrice?code=" + 茅台).Count();
                while (查询("getStockPrice?code=" + 茅台).Count() == n)
                    Thread.Sleep(100);
                if (次 == 1)
                    Assert.InRange(计时.ElapsedMilliseconds, 4500, 6000);
                计时.Restart();
                foreach (var m in 查询("getMarketPrice"))
                    Assert.Equal(n + 1, 查询("getStockPrice?code=" + (string)m["Code"]).Count());
            }
        }

        #endregion
    }
}
