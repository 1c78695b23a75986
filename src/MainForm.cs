/*
 * Receives print jobs over a WebSocket, fetches a printable page for each job from the server and
 * prints it, then reports printer status back over HTTP. The constructor connects the socket. It
 * then ends the process if the server clock and the local clock differ by more than five minutes.
 * The socket callback expands each message into entries in print_queue, and timer2_Tick drains
 * that queue one job at a time, gated by print_end. toPrint prints through the EO WebView or
 * through a WebBrowser control, and the completion handlers set print_end and
 * Identify.isPrintFinished so timer4_Tick can read the default printer's status and post it with
 * printSuccess. All HTTP calls share the cookies held in Identify.mainCookie.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using EO.WebBrowser;
using Newtonsoft.Json.Linq;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Net.Sockets;
using System.Drawing.Printing;
using Newtonsoft.Json;
using System.Media;
using System.Reflection;
using Microsoft.Win32;
using System.Management;
namespace zalrenia
{
    public partial class MainForm : Form
    {
        public string target;
        /// <summary>
        /// Socket client created by UseWebSocket. It stays null if connecting throws, which
        /// timer3_Tick logs and timer2_Tick tolerates with a null-conditional call.
        /// </summary>
        private WSocketClient client;
        DirectoryInfo dir = new DirectoryInfo(Application.StartupPath).Parent.Parent;
        private static Timer myTimer = new Timer();
        protected override CreateParams CreateParams
        {
           get
            {
                CreateParams param = base.CreateParams;
                param.ExStyle |= 0x20000; 
                return param;

            }

        }

        Assembly asm = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Pending jobs, appended by the socket callback and consumed from the end by timer2_Tick.
        /// Each entry is either a whole document message or one expanded template, with one entry
        /// per batch or serial number.
        /// </summary>
        private static List<JObject> print_queue = new List<JObject>();
        private static List<JObject> print_ware_list = new List<JObject>();
        /// <summary>
        /// Holds only the key "state": the last WebSocket state that timer3_Tick logged, so that
        /// only changes are written.
        /// </summary>
        private Dictionary<string, string> stateDic = new Dictionary<string, string>();
        /// <summary>
        /// Name/value pairs copied from the shared cookie container and handed to the socket client
        /// when it connects.
        /// </summary>
        private List<KeyValuePair<string, string>> cookieList = new List<KeyValuePair<string, string>>();
        private int second = 0;
        private bool is_first = true;
        /// <summary>
        /// True when no print job is running. timer2_Tick starts a job only while it is true and
        /// clears it. toPrint, the AfterPrint handler or the PrintDocument continuation sets it
        /// back, depending on which path the job took.
        /// </summary>
        private bool print_end = true;
        public MainForm()
        {
            InitializeComponent();
            Uri api_uri = new Uri("http://" + Identify.Url + "/api/u/api_info");
            EO.WebBrowser.Runtime.AddLicense("YOUR-EO-LICENSE-KEY");
           DoubleBuffered = true;
            Activated += (sender, e) =>
            {
                this.Invalidate();
            };
            label1.ForeColor = Color.FromArgb(51, 51, 51);
            StartPosition = FormStartPosition.CenterScreen;
            // Turns off the cross-thread check for all controls, so the socket callback and task
            // continuations can touch form state without that check raising an exception.
            Control.CheckForIllegalCrossThreadCalls = false;
            this.FormBorderStyle = FormBorderStyle.None;
            // Runs before the clock check below, so the socket is already started when the check
            // decides whether the process survives.
            UseWebSocket();
            string weatherUrl = "http://" + Identify.Url + "/api/wh/today";
            string weatherResp = GetResponseNoCache(weatherUrl);
            // A failed request ("error") reads as a reply with no time_stamp, which counts as 0 and
            // fails the check below.
            JObject weatherInfo = JObject.Parse(weatherResp == "error" ? "{}" : weatherResp);
            // The server sends its time in milliseconds; dividing by 1000 gives whole seconds to
            // compare with the local count below.
            Int64 serverTimeStamp = Convert.ToInt64(weatherInfo.GetValue("time_stamp")) / 1000;
            DateTime time = DateTime.Now;
            // Counting from 1970-01-01 08:00 local time subtracts eight hours, so on a machine
            // whose local time is UTC+8 the result matches a Unix timestamp.
            TimeSpan ts = time - new DateTime(1970, 1, 1, 8, 0, 0, 0);
            Int64 localTimeStamp = Convert.ToInt64(ts.TotalSeconds);
            Int64 timeDiffer = Math.Abs(serverTimeStamp - localTimeStamp);

            // Allows up to 300 seconds of drift either way. Example: server 1700000000 and local
            // 1700000400 differ by 400, so the user is told to correct the clock and the process
            // is killed once OK is pressed.
            if (timeDiffer > 300)
            {
                if (MessageBox.Show("由于本地时间与实际时间存在误差，无法使用东西市，请校准时间后重新打开东西市。", "确认", MessageBoxButtons.OK) == DialogResult.OK)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        private void GetPrintFile()
        {
        }
        // 链接websocket
        private void UseWebSocket()
        {
            try
            {
                Uri api_uri = new Uri("http://" + Identify.Url + "/api/u/api_info");
                // Takes the cookies stored for the api_info address, which the socket connection
                // then sends.
                var cookies = Identify.mainCookie.GetCookies(api_uri).Cast<Cookie>();
                foreach (Cookie c in cookies)
                {
                    cookieList.Add(new KeyValuePair<string, string>(c.Name, c.Value));
                }
                client = new WSocketClient("ws://" + Identify.Url + "/ws/", cookieList);
                // Published so that other code can reach the socket. timer2_Tick sends the printer
                // name through the field kept here.
                Identify.wClient = client;
                client.Start();
                MessageReceived();
            }
            catch (Exception e)
            {
                // Any failure here, including a null shared cookie container, leaves client null
                // and the form running without a socket.
                Console.WriteLine("发生异常， 链接失败， " + e.ToString());
                return;
            }
        }
  
        private void MessageReceived()
        {
            // Runs for every socket message. A message is used only if it has all six keys below.
            // Any other message is dropped silently and gets no received acknowledgement.
            client.MessageReceived += (data) => {
                try
                {
                    JObject jdata = JObject.Parse(data);
                    if (jdata.Property("dxs_type") != null
                        && jdata.Property("order_type") != null
                        && jdata.Property("order_id") != null
                        && jdata.Property("print_id") != null
                        && jdata.Property("staff_id") != null
                        && jdata.Property("operate_id") != null
                        )
                    {
                        string order_type = jdata.GetValue("order_type").ToString();
                        string order_id = jdata.GetValue("order_id").ToString();
                        string print_id = jdata.GetValue("print_id").ToString();
                        string staff_id = jdata.GetValue("staff_id").ToString();
                        string operate_id = jdata.GetValue("operate_id").ToString();
                        // Stored globally so that the acknowledgement below and later printSuccess
                        // posts name the same staff and operation.
                        Identify.staffId = staff_id;
                        Identify.operateId = operate_id;
                        Console.WriteLine("打印信息" + jdata);
                        //template_list 的长度，列表里面是字典
                        if (jdata.GetValue("template_list").ToString() == "[]") //单据
                        {
                            // An empty template_list marks a document job, so the whole message is
                            // queued; timer2_Tick later finds neither sku_id nor
                            // storage_location_id in it. A message without template_list throws
                            // NullReferenceException at the test above and is dropped by the catch
                            // below.
                            print_queue.Add(jdata);
                        }
                        else
                        {
                            List<JObject> temp_lists = new List<JObject>();
                            foreach (var j in jdata.GetValue("template_list").ToArray())
                            {
                                // Each template becomes a fresh object carrying the parent's
                                // order_type, order_id and print_id, which timer2_Tick reads back
                                // from every entry.
                                JObject j_obj = JObject.Parse(j.ToString());
                                j_obj.Add(new JProperty("order_type", order_type));
                                j_obj.Add(new JProperty("order_id", order_id));
                                j_obj.Add(new JProperty("print_id", print_id));

                                if (j["batch_info"] is JArray)
                                {
                                    //存在批次
                                    j_obj.Add(new JProperty("batch_id", "0"));
                                    // batch_id is seeded with "0" so the indexer below replaces a
                                    // property that already exists. Each batch rewrites count and
                                    // batch_id on the same object, and a JSON round trip snapshots
                                    // it so later batches do not change entries already listed.
                                    // Example: batches {batch_id 7, count 2} and {batch_id 9,
                                    // count 1} give two entries, one with count 2 and batch_id "7"
                                    // and one with count 1 and batch_id "9".
                                    foreach (JToken jin in j["batch_info"].ToArray())
                                    {
                                        //获取每一个批次的打印信息
                                        int num = int.Parse(jin["count"].ToString());
                                        j_obj["count"] = num;
                                        j_obj["batch_id"] = jin["batch_id"].ToString();
                                        j_obj.Remove("batch_info");
                                        temp_lists.Add(JObject.Parse(j_obj.ToString()));
                                    }
                                }
                                else if (j["sequence_info"] is JArray)
                                {
                                    //存在序列号
                                    foreach (JToken jin in j["sequence_info"].ToArray())
                                    {
                                        //获取每一个序列号的打印信息
                                        int num = int.Parse(jin["count"].ToString());
                                        // Same expansion per serial number: one snapshot for each
                                        // sequence_info element, carrying its count and
                                        // sequence_id.
                                        j_obj["count"] = num;
                                        j_obj["sequence_id"] = jin["sequence_id"].ToString();
                                        j_obj.Remove("sequence_info");
                                        temp_lists.Add(JObject.Parse(j_obj.ToString()));
                                    }
                                }
                                else
                                {
                                    // Templates with neither array are queued unchanged and keep
                                    // their own count field.
                                    temp_lists.Add(j_obj);
                                }
                            }
                            // Entries are pushed in reverse because timer2_Tick drains
                            // print_queue from the end. For templates A, B, C the list ends in C,
                            // B, A, so A prints first.
                            for (int i= temp_lists.Count - 1; i >= 0 ; i--)
                            {
                                Console.WriteLine("商品列表"+temp_lists[i]);
                                print_queue.Add(temp_lists[i]);
                            }
                        }
                        // initApi replaces the shared cookie container before this POST, so the
                        // request carries the cookies of that fresh api_info reply along with its
                        // token.
                        string csrf_token = initApi();
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + Identify.Url + "/api/t/print/winform_state");
                        req.Method = "POST";
                        WebHeaderCollection myWebHeaderCollection = req.Headers;
                        req.Host = Identify.Url;
                        req.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*;q=0.8";
                        req.KeepAlive = true;
                        req.UserAgent = @"winform";
                        myWebHeaderCollection.Add("Accept-Language", "zh-CN,zh;q=0.8,zh-TW;q=0.7,zh-HK;q=0.5,en-US;q=0.3,en;q=0.2");
                        myWebHeaderCollection.Add("Accept-Encoding", "gzip, deflate");
                        myWebHeaderCollection.Add("X-Requested-With", "XMLHttpReqest");
                        myWebHeaderCollection.Add("Pragma", "no-cache");
                        myWebHeaderCollection.Add("Cache-Control", "no-cache");
                        myWebHeaderCollection.Add("X-CSRFToken", csrf_token);
                        req.CookieContainer = Identify.mainCookie;

                        // Form body telling the server that the message was received, for the
                        // staff and operation just stored.
                        string postdata = "state=received&staff_id=" + Identify.staffId + "&operate_id=" + Identify.operateId;
                        Console.WriteLine("postdata:" + postdata);

                        byte[] Data = Encoding.UTF8.GetBytes(postdata);
                        req.ContentType = "application/x-www-form-urlencoded";
                        req.ContentLength = Data.Length;
                        Stream outstream = req.GetRequestStream();
                        outstream.Write(Data, 0, Data.Length);
                        outstream.Close();
                        outstream.Dispose();
                        // The response is closed without being read. A network failure here lands
                        // in the WebException catch, after the jobs have already been queued.
                        req.GetResponse().Close();

                    }
                }
                catch (Newtonsoft.Json.JsonReaderException error)
                {
                    // Malformed JSON is logged and the message is skipped.
                    Console.WriteLine("the error is : " + error.Message);
                    return;
                }
                catch (NullReferenceException)
                {
                    // A missing value, such as an absent template_list or a batch without count,
                    // ends the handler silently. For a template message nothing is queued, because
                    // entries are pushed only after every template has been expanded.
                    return;
                }
                catch (WebException)
                {
                    // A failed acknowledgement is ignored, and any entries already queued stay
                    // queued.
                    return;
                }
                
            };
        }

        private void PrintInfo(string order_type, string order_id, string print_id, string type, int count, string sku_id, string batch_id, string storage_location_id, string is_print_detail, string detail_rule, string sequence_id)
        {
            // Reset at the start of every job.
            second = 0;
            string url = "";
            // Every branch asks the same endpoint. The branches differ in which id is sent as
            // order_id and in whether print_way is webkit or ie, which comes from the isChrome
            // setting that toPrint also reads.
            if (type == "单据")
            {
                //是否要打印明细
                if (Properties.Settings.Default.isChrome)
                {
                    // Order type 9 sends is_print_detail and detail_rule in place of print_id.
                    if (order_type == "9")
                    {
                        url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + order_id + "&is_print_detail=" + is_print_detail+"&detail_rule="+ detail_rule + "&print_way=webkit";
                    }
                    else {
                        url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + order_id + "&print_id=" + print_id + "&print_way=webkit";
                    }
                }
                else
                {
                    if (order_type == "9")
                    {
                        url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + order_id + "&is_print_detail=" + is_print_detail + "&detail_rule=" + detail_rule + "&print_way=ie";
                    }
                    else
                    {
                        url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + order_id + "&print_id=" + print_id + "&print_way=ie";
                    }
                    
                }
                string resp = GetResponseNoCache(url);
                Console.WriteLine(url);
                Console.WriteLine("************拿到打印html************");
                // Document jobs always print one copy.
                toPrint(resp, 1);
            }
            else if (type == "商品")
            {
                //拿到商品打印了的页面
                if (Properties.Settings.Default.isChrome)
                {
                    // order_id carries the SKU here. batch_id and sequence_id default to "0" when
                    // the entry had neither.
                    url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + sku_id + "&print_id=" + print_id + "&batch_id=" + batch_id + "&sequence_id=" + sequence_id + "&print_way=webkit";
                }
                else {
                    url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + sku_id + "&print_id=" + print_id + "&batch_id=" + batch_id + "&sequence_id=" + sequence_id + "&print_way=ie";
                }
                string resp = GetResponseNoCache(url);
                Console.WriteLine(url);
                Console.WriteLine("************开始批量打印商品************");
                toPrint(resp, count);
            }
            else if (type == "库位")
            {
                //拿到库位打印的页面
                if (Properties.Settings.Default.isChrome)
                {
                    // order_id carries the storage location id here.
                    url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + storage_location_id + "&print_id=" + print_id + "&print_way=webkit";
                }
                else {
                    url = "http://" + Identify.Url + "/api/t/winform/print/2?order_type=" + order_type + "&order_id=" + storage_location_id + "&print_id=" + print_id + "&print_way=ie";
                }
                string resp = GetResponseNoCache(url);
                Console.WriteLine(url);
                Console.WriteLine("************开始批量打印库位************");
                toPrint(resp, count);
            }
        }

        /// <summary>
        /// Decides from the reply whether to print. The "error" value from GetResponseNoCache shows
        /// a message. A reply that parses as JSON is treated as a non-printable answer. Anything
        /// else is printed as HTML, count times. Only the HTML path leaves print_end false until
        /// printing ends.
        /// </summary>
        private void toPrint(string printInfo, int count)
        {
            if (printInfo == "error")
            {
                MessageBox.Show("数据有误!");
                print_end = true;
            }
            else
            {
                try
                {
                    //判断是否返回正确页面
                    JObject.Parse(printInfo);
                    // A JSON reply ends the job with no sound and no printing.
                    print_end = true;
                }
                catch (Newtonsoft.Json.JsonReaderException)
                {
                    //声音提示
                    Identify.is_printing = true;
                    SoundPlayer simpleSound = new SoundPlayer();
                    // Plays an embedded sound before each job that will print.
                    simpleSound.Stream = asm.GetManifestResourceStream("zalrenia.Resources.8858.wav");
                    simpleSound.Load();
                    simpleSound.Play();
                    if (Properties.Settings.Default.isChrome)
                    {
                        Identify.is_printing = false;
                        // Blocks until the HTML has loaded, so that Print below sees the finished
                        // page.
                        webView1.LoadHtmlAndWait(printInfo);

                        PrinterSettings ps = EO.WebBrowser.WebView.GetDefaultPrinterSettings();
                        // PaperSize takes hundredths of an inch, so 800 by 29700 gives a page 8
                        // inches wide and 297 inches long; the margins below are set to zero.
                        System.Drawing.Printing.PaperSize paper = new System.Drawing.Printing.PaperSize("paper_size", 800, 29700);
                        ps.DefaultPageSettings.PaperSize = paper;
                        ps.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                        // All copies go out in a single Print call.
                        ps.Copies = (short)count;
                        webView1.Print(ps);
                        EventHandler afterPrint = null;
                        afterPrint = (sender, e) =>
                        {
                            // Unsubscribes itself so the handler runs once for this job and
                            // handlers do not pile up on the shared webView1.
                            webView1.AfterPrint -= afterPrint;
                            Console.WriteLine("****************打印完成************8");
                            // print_end lets timer2_Tick start the next job. Identify.isPrintFinished
                            // makes timer4_Tick report printer status.
                            print_end = true;
                            Identify.isPrintFinished = true;
                        };
                        webView1.AfterPrint += afterPrint;
                    }
                    else {
                        WebBrowser wb = new WebBrowser();
                        Identify.is_printing = false;
                        // Takes the major version from the control's version string; for example
                        // "11.0.19041" gives 11.
                        var version = int.Parse(wb.Version.ToString().Split('.').First());
                        if (version < 11)
                        {
                            MessageBox.Show("请更新您IE浏览器的版本到IE11");
                            print_end = true;
                        }
                        else {
                            // The control is never added to the form. Printing starts from
                            // DocumentCompleted, which PrintDocument handles with this job's
                            // count.
                            wb.DocumentText = printInfo;
                            wb.DocumentCompleted += (sender, e) => PrintDocument(sender, e, count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a GET to api_info using a new cookie container and installs that container as
        /// Identify.mainCookie, so every later request carries the cookies from this reply. It
        /// returns the value of the reply's first cookie as the CSRF token. A reply with no cookies
        /// makes the index throw.
        /// </summary>
        private string initApi() {
            //初始，拿到csrf_token
            Uri api_uri = new Uri("http://" + Identify.Url + "/api/u/api_info");
            var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(api_uri);
            myHttpWebRequest.Method = "GET";
            var csrfCookie = new CookieContainer();
            myHttpWebRequest.CookieContainer = csrfCookie;
            Identify.mainCookie = csrfCookie;
            var csrfResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
            string csrf_value = csrfResponse.Cookies[0].Value;
            myHttpWebRequest.Abort();
            csrfResponse.Close();
            csrfResponse.Dispose();
            return csrf_value;
        }

        /// <summary>
        /// Writes zero margins and an empty header and footer into the current user's Internet
        /// Explorer page setup key before printing; the values remain there after the job.
        /// </summary>
        private void PrintDocument(object sender, WebBrowserDocumentCompletedEventArgs e, int count)
        {
            bool writable = true;
            String keyname = "Software\\Microsoft\\Internet Explorer\\PageSetup";
            RegistryKey rkey = Registry.CurrentUser.CreateSubKey(keyname, writable);
            rkey.SetValue("margin_top", "0");
            rkey.SetValue("margin_left", "0");
            rkey.SetValue("margin_bottom", "0");
            rkey.SetValue("margin_right", "0");
            //去掉页眉页脚
            rkey.SetValue("footer", "");
            rkey.SetValue("header", "");
            rkey.Close();
            //延时
            System.Threading.Thread.Sleep(100);
            // Copies are counted off the UI thread, one Print call each, 200 ms apart. Each call, and
            // the Dispose after the last one, is invoked on the UI thread that owns the control.
            Task task = Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    this.Invoke(new Action(() => ((WebBrowser)sender).Print()));
                    System.Threading.Thread.Sleep(200);
                }
                    
                this.Invoke(new Action(() => ((WebBrowser)sender).Dispose()));

            });
            // Runs when the task ends, faulted or not, so the queue is released even if a Print
            // call throws.
            task.ContinueWith((Task o) =>
            {
                //打印成功， 提交请求
                print_end = true;
                Identify.isPrintFinished = true;
            });
        }

        /// <summary>
        /// 获取该URL的数据（无缓存）
        /// </summary>
        /// <param name="url">URL地址</param>
        /// <returns>返回html代码</returns>
        private string GetResponseNoCache(string url)
        {
            try
            {
                HttpRequestCachePolicy requestCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore); //不从缓存中读取页面
                var httpRequest = (HttpWebRequest)WebRequest.Create(url);               //创建http方式的request对象
                httpRequest.CachePolicy = requestCachePolicy;
                WebHeaderCollection myWebHeaderCollection = httpRequest.Headers;
                httpRequest.Host = Identify.Url;
                httpRequest.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                httpRequest.UserAgent = @"zalrenia WindowsPrint";
                httpRequest.KeepAlive = true;
                myWebHeaderCollection.Add("Accept-Language", "zh-CN,zh;q=0.8,zh-TW;q=0.7,zh-HK;q=0.5,en-US;q=0.3,en;q=0.2");
                myWebHeaderCollection.Add("Accept-Encoding", "gzip, deflate");
                myWebHeaderCollection.Add("X-Requested-With", "XMLHttpReqest");
                myWebHeaderCollection.Add("Pragma", "no-cache");
                myWebHeaderCollection.Add("Cache-Control", "no-cache");
                // Sends the shared cookies, so the request depends on whichever container initApi
                // installed most recently.
                httpRequest.CookieContainer = Identify.mainCookie;
                var httpResponse = (HttpWebResponse)httpRequest.GetResponse();


                Console.WriteLine("is true or false: " + httpResponse.ContentEncoding.ToLower());
                Stream myStream = httpResponse.GetResponseStream();
               
                httpResponse.Headers.Add("Access-Control-Allow-Origin", "*");//设置跨域调用
                StreamReader myStreamReader;
                // The request does not turn on automatic decompression, so a gzip body is
                // unwrapped here; other encodings are read as they are.
                if (httpResponse.ContentEncoding.ToLower().Contains("gzip"))
                {
                    myStreamReader = new StreamReader(new System.IO.Compression.GZipStream(myStream, CompressionMode.Decompress));
                }
                else
                {
                    myStreamReader = new StreamReader(myStream);
                }
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myStream.Close();
                httpResponse.Close();
                myStreamReader.Dispose();
                myStream.Dispose();
                httpResponse.Dispose();
                httpRequest.Abort();
                return retString;
            }
            catch
            {
                return "error";
            }
        }
        /// <summary>
        /// Fades the form by 0.05 per tick. From full opacity that takes about 20 ticks, after
        /// which the timer stops and the form hides.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.Opacity > 0)
            {
                this.Opacity -= 0.05;
            }
            else
            {
                timer1.Stop();
                this.Hide();
            }
        }

        /// <summary>
        /// Runs each second. If a printer change has been flagged, it first sends the current
        /// default printer name over the socket, then looks for a job to start.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            if (Identify.isPrinterChange)
            {
                Console.WriteLine("CHANGE PRINTER NAME");
                Identify.isPrinterChange = false;
                PrinterSettings pr = new PrinterSettings();
                Dictionary<string, string> printerDict = new Dictionary<string, string> { { "dxs_type", "printer" }, { "printer_name", pr.PrinterName } };
                string sendMsg = JsonConvert.SerializeObject(printerDict);
                client?.SendMessage(sendMsg);
            }


            if (print_queue != null)
            {
                // Walks from the newest entry down. The first entry reached while print_end is
                // true is removed and printed. Fields are read from every entry even when no job
                // starts.
                for (int i = print_queue.Count - 1; i >= 0; i--)
                {
                    Console.WriteLine("打印进程:" + i.ToString());
                    //打印参数 单据和库位不需要数量和批次号
                    string order_type = print_queue[i].GetValue("order_type").ToString();
                    string order_id = print_queue[i].GetValue("order_id").ToString();
                    string print_id = print_queue[i].GetValue("print_id").ToString();
                    //打印跳转
                    string type = "";
                    int count = 0;
                    string sku_id = "";
                    string storage_location_id = "";
                    string batch_id = "0";
                    string sequence_id = "0";
                    string is_print_detail = "false";//明细打印
                    string detail_rule = "";//明细打印

                    // sku_id takes precedence over storage_location_id, and an entry with neither
                    // is a document. Example: {sku_id, count "3", batch_id "7"} becomes 商品 with 3
                    // copies and batch 7, with sequence_id left at "0".
                    if (print_queue[i].Property("sku_id") != null)
                    {
                        //打印单品
                        type = "商品";
                        sku_id = print_queue[i].GetValue("sku_id").ToString();
                        count = int.Parse(print_queue[i].GetValue("count").ToString());
                        if (print_queue[i].Property("batch_id") != null)
                        {
                            //有批次
                            batch_id = print_queue[i].GetValue("batch_id").ToString();
                        }
                        
                        else if (print_queue[i].Property("sequence_id") != null)
                        {
                            //有序列号
                            sequence_id = print_queue[i].GetValue("sequence_id").ToString();
                        }
                    }
                    else if (print_queue[i].Property("storage_location_id") != null)
                    {
                        //打印库位
                        type = "库位";
                        storage_location_id = print_queue[i].GetValue("storage_location_id").ToString();
                        count = int.Parse(print_queue[i].GetValue("count").ToString());
                    }
                    else {
                        type = "单据";
                        count = 1;
                        //是否是配装单, 是否需要打印明细
                        if (order_type == "9")
                        {
                            // Only order type 9 documents carry detail settings. The flag is
                            // lowercased, so a JSON true read as "True" is sent as "true".
                            is_print_detail = print_queue[i].GetValue("is_print_detail").ToString().ToLower();
                            detail_rule = print_queue[i].GetValue("detail_rule").ToString();
                            Console.WriteLine(is_print_detail + detail_rule);
                        }
                    }
                    if (print_end)
                    {
                        try
                        {
                            // Removed before printing, so a job that fails is not retried.
                            print_queue.Remove(print_queue[i]);
                        }
                        catch (Exception error) {
                            Console.WriteLine("oops a error comes: " + error.Message);
                        }
                        // Cleared before PrintInfo. If PrintInfo ends at once, for example on an
                        // error reply, print_end is true again and the next older entry can start
                        // in this same tick.
                        print_end = false;
                        PrintInfo(order_type, order_id, print_id, type, count, sku_id, batch_id, storage_location_id, is_print_detail, detail_rule, sequence_id);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a line stamped with the current culture's G date format to Identify.logFileName.
        /// The folder and an empty file are created first when missing. Failures in those creation
        /// steps only reach the console.
        /// </summary>
        public void LogMessage(string msg)
        {
            if (!File.Exists(Identify.logFileName))
            {
                //Create a file to write to. 
                string dir = Path.GetDirectoryName(Identify.logFileName);

                if (!Directory.Exists(dir))
                {
                    try
                    {
                        Directory.CreateDirectory(dir);
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error.Message ?? "");
                    }
                }

                try
                {
                    File.Create(Identify.logFileName).Dispose();
                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message ?? "");
                }
            }

            //Append new prompt to existing file
            if (File.Exists(Identify.logFileName))
            {
                using (System.IO.StreamWriter sw = File.AppendText(Identify.logFileName))
                {
                    try
                    {
                        string logLine = string.Format("{0:G}: {1}", System.DateTime.Now, msg);
                        sw.WriteLine(logLine);
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error.Message ?? "");
                    }
                }
            }
        }

        /// <summary>
        /// Each second, logs the socket state the first time it is seen and then only when it
        /// changes, using stateDic to remember the last logged value.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            if (client == null)
            {
                LogMessage("client is null");
                return;
            }
            if (!stateDic.ContainsKey("state"))
            {
                stateDic.Add("state", client._webSocket.State.ToString());
                LogMessage(string.Format("the state: {0}", client._webSocket.State));
            }
            else
            {
                if (client._webSocket.State.ToString() != stateDic["state"])
                {
                    stateDic["state"] = client._webSocket.State.ToString();
                    LogMessage(string.Format("the state: {0}", client._webSocket.State));
                }
            }
        }

        private void timer4_Tick(object sender, EventArgs e)
        {
            // Identify.isPrintFinished is set when a print finishes. Status 3 is not reported and it
            // stays set, so the check repeats each tick until another status is read. printSuccess
            // then clears it.
            if (Identify.isPrintFinished)
            {
                try
                {
                    // Finds the default printer by comparing WMI Win32_Printer names with
                    // PrinterSettings.PrinterName, ignoring case.
                    PrinterSettings pr = new PrinterSettings();
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer"))
                    using (ManagementObjectCollection printers = searcher.Get())
                    {
                        foreach (ManagementObject printer in printers)
                        {
                            string name = printer["Name"].ToString().ToLower();
                            if (name.Equals(pr.PrinterName.ToLower()))
                            {
                                int intState = int.Parse(printer["PrinterStatus"].ToString());
                                if (intState != 3)
                                {
                                    //发送成功的的状态
                                    printSuccess(intState);
                                }
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                    // Failures, including a failed printSuccess post, are only logged.
                    // isPrintFinished stays set, so the next tick tries again.
                    Console.WriteLine(er.StackTrace); 
                }
            }
        }
        private void timer5_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Posts the printer status number with the stored staff and operation ids, using a fresh
        /// CSRF token from initApi.
        /// </summary>
        private void printSuccess(int state)
        {
            string csrf_token = initApi();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + Identify.Url + "/api/t/print/winform_state");
            req.Method = "POST";
            WebHeaderCollection myWebHeaderCollection = req.Headers;
            req.Host = Identify.Url;
            req.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*;q=0.8";
            req.KeepAlive = true;
            req.UserAgent = @"winform";
            myWebHeaderCollection.Add("Accept-Language", "zh-CN,zh;q=0.8,zh-TW;q=0.7,zh-HK;q=0.5,en-US;q=0.3,en;q=0.2");
            myWebHeaderCollection.Add("Accept-Encoding", "gzip, deflate");
            myWebHeaderCollection.Add("X-Requested-With", "XMLHttpReqest");
            myWebHeaderCollection.Add("Pragma", "no-cache");
            myWebHeaderCollection.Add("Cache-Control", "no-cache");
            myWebHeaderCollection.Add("X-CSRFToken", csrf_token);
            req.CookieContainer = Identify.mainCookie;

            string postdata = "state=" + state.ToString() + "&staff_id=" + Identify.staffId + "&operate_id=" + Identify.operateId;
            Console.WriteLine("postdata: " + postdata);

            byte[] Data = Encoding.UTF8.GetBytes(postdata);
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = Data.Length;
            Stream outstream = req.GetRequestStream();
            outstream.Write(Data, 0, Data.Length);
            outstream.Close();
            outstream.Dispose();
            req.GetResponse().Close();
            // Cleared only after the post succeeds. If any earlier step throws, the flag stays set
            // for the next timer4_Tick attempt.
            Identify.isPrintFinished = false;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            
        }

        private void webControl1_Click(object sender, EventArgs e)
        {

        }
    }
}
