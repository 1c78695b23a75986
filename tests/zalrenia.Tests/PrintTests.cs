using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace zalrenia.Tests
{
    public class PrintTests
    {
        /// <summary>
        /// Builds the single-quoted print message with print_id fixed at 3 and operate_id at 70,
        /// and pastes rest before the closing brace, so it ends with
        /// ...'operate_id':'70','template_list':[]}.
        /// </summary>
        private static string Message(string order_type, string order_id, string staff_id, string rest)
        {
            return "{'dxs_type':'print','order_type':'" + order_type + "','order_id':'" + order_id
                + "','print_id':'3','staff_id':'" + staff_id + "','operate_id':'70'," + rest + "}";
        }

        [Fact]
        public void A_message_with_all_six_fields_is_acknowledged_and_one_missing_a_field_is_not()
        {
            using (var platform = new Platform())
            {
                string missingOperateId = Message("1", "1001", "6", "'template_list':[]").Replace(",'operate_id':'70'", "");
                // Both messages are pushed in this order once the socket is open, and the run ends
                // when staff 7 is acknowledged and one page has printed.
                platform.Run(form => platform.Saw("staff_id=7") && platform.Printed.Count >= 1, missingOperateId, Message("1", "1002", "7", "'template_list':[]"));

                Assert.Contains("POST /api/t/print/winform_state state=received&staff_id=7&operate_id=70", platform.Lines);
                Assert.False(platform.Saw("staff_id=6"));
                Assert.False(platform.Saw("order_id=1001"));
                Assert.Contains("order_id=1002 ", Assert.Single(platform.Printed));
            }
        }

        [Fact]
        public void Batches_sequences_and_storage_locations_print_in_the_queued_order_with_their_copies()
        {
            using (var platform = new Platform())
            {
                // One sku with two batches, one sku with one sequence and one storage location
                // make four jobs, each fetched separately.
                platform.Run(form => platform.Printed.Count >= 4, Message("2", "1003", "7", "'template_list':["
                    + "{'sku_id':'11','batch_info':[{'batch_id':'b1','count':2},{'batch_id':'b2','count':3}]},"
                    + "{'sku_id':'12','sequence_info':[{'sequence_id':'s1','count':1}]},"
                    + "{'storage_location_id':'21','count':4}]"));

                // Each request carries the sku or location id as order_id; a batch job sends
                // sequence_id=0, a sequence job sends batch_id=0, and a location job sends
                // neither.
                Assert.Equal(new[]
                {
                    "GET /api/t/winform/print/2?order_type=2&order_id=11&print_id=3&batch_id=b1&sequence_id=0&print_way=webkit",
                    "GET /api/t/winform/print/2?order_type=2&order_id=11&print_id=3&batch_id=b2&sequence_id=0&print_way=webkit",
                    "GET /api/t/winform/print/2?order_type=2&order_id=12&print_id=3&batch_id=0&sequence_id=s1&print_way=webkit",
                    "GET /api/t/winform/print/2?order_type=2&order_id=21&print_id=3&print_way=webkit",
                }, platform.Lines.Where(line => line.StartsWith("GET /api/t/winform/print/2")));
                // Nine characters from copies= take one digit and the space after it, so these
                // counts must stay below ten; each job's count becomes its copies.
                Assert.Equal(new[] { "copies=2 ", "copies=3 ", "copies=1 ", "copies=4 " },
                    platform.Printed.Select(line => line.Substring(line.IndexOf("copies="), 9)));
                Assert.Contains("order_id=21 ", platform.Printed[3]);
            }
        }

        [Fact]
        public void A_delivery_document_asks_for_its_detail_options_instead_of_print_id()
        {
            using (var platform = new Platform())
            {
                platform.Run(form => platform.Printed.Count >= 1,
                    Message("9", "1004", "7", "'template_list':[],'is_print_detail':true,'detail_rule':'sku'"));

                // Order type 9 sends is_print_detail and detail_rule in place of print_id, and
                // with an empty template list it prints one copy.
                Assert.Contains("GET /api/t/winform/print/2?order_type=9&order_id=1004&is_print_detail=true&detail_rule=sku&print_way=webkit", platform.Lines);
                Assert.Contains("copies=1 ", platform.Printed[0]);
            }
        }

        [Fact]
        public void A_json_reply_or_a_refused_IE_version_prints_nothing_and_the_next_job_still_prints()
        {
            using (var platform = new Platform())
            {
                platform.Run(form => platform.Printed.Count >= 1, Message("3", "1005", "7",
                    "'template_list':[{'storage_location_id':'','count':1},{'storage_location_id':'22','count':1}]"));

                Assert.True(platform.Saw("GET /api/t/winform/print/2?order_type=3&order_id=&"));
                Assert.Single(platform.Printed);
                Assert.Contains("order_id=22 ", platform.Printed[0]);
            }
            // isChrome False: Mono's WebBrowser is not IE 11, so each job shows its box, which is
            // dismissed, and nothing prints.
            object settings = typeof(MainForm).Assembly.GetType("zalrenia.Properties.Settings").GetProperty("Default").GetValue(null);
            // Settings.Default is one object for the whole process, so isChrome is flipped by
            // reflection and set back to true in the finally block for the tests that follow.
            settings.GetType().GetProperty("isChrome").SetValue(settings, false);
            try
            {
                using (var platform = new Platform())
                {
                    platform.Run(form =>
                    {
                        // Every open form other than MainForm counts as a box and is closed; the
                        // run ends on a tick that finds no box after order 24 was requested.
                        List<Form> boxes = Application.OpenForms.Cast<Form>().Where(box => box != form).ToList();
                        boxes.ForEach(box => box.Close());
                        return boxes.Count == 0 && platform.Saw("order_id=24&");
                    }, Message("3", "1006", "7", "'template_list':[{'storage_location_id':'23','count':1},{'storage_location_id':'24','count':1}]"));

                    Assert.True(platform.Saw("GET /api/t/winform/print/2?order_type=3&order_id=23&print_id=3&print_way=ie"));
                    Assert.True(platform.Saw("GET /api/t/winform/print/2?order_type=3&order_id=24&print_id=3&print_way=ie"));
                    Assert.Empty(platform.Printed);
                }
            }
            finally
            {
                settings.GetType().GetProperty("isChrome").SetValue(settings, true);
            }
        }

        [Fact]
        public void After_a_print_a_disabled_printer_is_reported_and_an_idle_one_is_not()
        {
            // The default printer's name is the CUPS queue that cupsdisable and cupsenable act on.
            string printer = new PrinterSettings().PrinterName;
            using (var platform = new Platform())
            {
                Identify.isPrintFinished = false;
                int ticksAfterPrint = 0;
                try
                {
                    // The print ends on an idle printer; a few ticks later the printer is disabled.
                    platform.Run(form =>
                    {
                        // The watch timer ticks every 100 ms, so the printer is disabled once,
                        // about half a second after the first print line appears.
                        if (platform.Printed.Count >= 1 && ++ticksAfterPrint == 5)
                        {
                            Process.Start("cupsdisable", printer).WaitForExit();
                        }
                        return platform.Saw("state=7");
                    }, Message("1", "1006", "8", "'template_list':[]"));
                }
                finally
                {
                    Process.Start("cupsenable", printer).WaitForExit();
                }

                Assert.Contains("POST /api/t/print/winform_state state=7&staff_id=8&operate_id=70", platform.Lines);
                Assert.False(platform.Saw("state=3"));
            }
        }

        [Fact]
        public void The_default_printer_name_goes_over_the_socket()
        {
            using (var platform = new Platform())
            {
                // Set here because Identify is static and an earlier test may have changed it.
                Identify.isPrinterChange = true;
                platform.Run(form => platform.Saw("ws: "));

                Assert.Contains("ws: {\"dxs_type\":\"printer\",\"printer_name\":\"" + new PrinterSettings().PrinterName + "\"}", platform.Lines);
            }
        }
    }
}
