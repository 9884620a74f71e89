/*
 * Drives the whole app through ConsolePhone and checks its printed transcript. Run writes a
 * contact store to a temporary file, starts a StatusServer on port 0 with one app id and points
 * the default web proxy at the port the server reports, then feeds the taps line by line. Each
 * [screen] marker opens a redraw, and each tap that is read is echoed after '> '.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using AiQunFa;
using WindowsPhone;
using Xunit;

namespace AiQunFa.Tests
{
    // Each test starts the app in the stand-in phone and taps through it as a user does.
    public class PhoneTests
    {
        /// <summary>
        /// One record per line: a name, then Label=number pairs split on ';'. The list test expects
        /// a record with only a Home number to show no number and no mark, and a record with two
        /// Mobile numbers to show the later one.
        /// </summary>
        private const string Store = "李四;Mobile=13800000001\n王五;Home=01080000002\n赵六;Mobile=13800000003;Work=01080000004;Mobile=13900000005\n";

        /// <summary>
        /// A null store gives the app a path that was never written, so opening the roster throws.
        /// The proxy is process-wide, and xUnit runs the tests of one class one after another. Line
        /// endings are folded to \n so the expected strings match.
        /// </summary>
        private static string Run(string taps, string appId = "0", string store = Store)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, store);
            StatusServer.StatusServer server = new StatusServer.StatusServer(0, new List<string> { appId });
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
            StringWriter output = new StringWriter();
            ConsolePhone.Run(typeof(App).Assembly, store == null ? path + ".missing" : path, new StringReader(taps), output);
            server.Stop();
            File.Delete(path);
            return output.ToString().Replace("\r\n", "\n");
        }

        /// <summary>
        /// Output without any [screen] marker makes LastIndexOf give -1 and Substring throw.
        /// </summary>
        private static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("[screen]"));
        }

        [Fact]
        public void StartShowsTheMainPage()
        {
            Assert.StartsWith("[screen]\n  爱群发\n  短信群发\n  [说明]\n  [花名册]\n", Run(""));
        }

        [Fact]
        public void GreetingShowsOnlyWhenTheServerKnowsTheApp()
        {
            Assert.Contains("感谢您使用【爱群发软件】使用前请阅读使用说明 :)", Run("", "1"));
            Assert.DoesNotContain("感谢您使用", Run("", "2"));
        }

        [Fact]
        public void AboutShowsTheInstructions()
        {
            string output = Run("说明\n");
            Assert.Contains("[MessageBox] 说明\n----说明----\n1.本程序属于测试阶段", output);
            Assert.Contains("作者：张三 Q:10000000\n[screen]", output);
        }

        [Fact]
        public void RosterOpensAndBackReturnsThenEnds()
        {
            // The second back, on the main page, ends the app. Later taps are not read, so the
            // last one is never echoed.
            string output = Run("花名册\nback\nback\nignored\n");
            Assert.Contains("> 花名册\n[screen]\n  爱群发\n  花名册\n  张三", output);
            Assert.Contains("> back\n[screen]\n  爱群发\n  短信群发\n  [说明]\n  [花名册]\n> back\n(the app has ended)", output);
            Assert.DoesNotContain("ignored", output);
        }

        [Fact]
        public void ListShowsTheFixedEntryThenTheStore()
        {
            Assert.Contains("  张三 | 10000000 | [x] 常用联系人\n"
                + "  李四 | 13800000001 | [x] 常用联系人\n"
                + "  王五 |  | [ ] 常用联系人\n"
                + "  赵六 | 13900000005 | [x] 常用联系人\n"
                + "  button: 选择列表\n  menu: 群发给所有常用联系人\n", Run("花名册\n"));
        }

        [Fact]
        public void SelectionModeEnablesItemsOnlyWithASelection()
        {
            string disabled = "  button: 发送 (disabled)\n  button: 删除 (disabled)\n  menu: 标记为常用联系人 (disabled)\n"
                + "  menu: 标记为非常用联系人 (disabled)\n  menu: 群发给所有常用联系人 (disabled)\n  menu: 删除所有非常用联系人\n  menu: 发送列表中的条目\n";
            string output = Run("花名册\n选择列表\n发送\n李四\n李四\nback\n");
            // screens[0] is empty, and each later entry is a redraw plus the tap that ended it:
            // [3] selection mode with nothing selected, [4] unchanged after the disabled send tap,
            // [5] the first row tap selects and enables everything, [6] the second tap clears it,
            // [7] the plain list after back.
            string[] screens = output.Split("[screen]");
            Assert.Contains("  ( ) 李四 | 13800000001 | [x] 常用联系人\n" + "  ( ) 王五", screens[3]);
            Assert.EndsWith(disabled + "> 发送\n", screens[3]);
            Assert.EndsWith(disabled + "> 李四\n", screens[4]);
            Assert.Contains("  (*) 李四", screens[5]);
            Assert.EndsWith("  button: 发送\n  button: 删除\n  menu: 标记为常用联系人\n  menu: 标记为非常用联系人\n"
                + "  menu: 群发给所有常用联系人\n  menu: 删除所有非常用联系人\n  menu: 发送列表中的条目\n> 李四\n", screens[5]);
            Assert.EndsWith(disabled + "> back\n", screens[6]);
            Assert.Contains("  花名册\n  张三 | 10000000 | [x] 常用联系人\n  李四 | 13800000001 | [x] 常用联系人\n  王五 |  | [ ] 常用联系人\n"
                + "  赵六 | 13900000005 | [x] 常用联系人\n  button: 选择列表\n  menu: 群发给所有常用联系人\n", screens[7]);
        }

        [Fact]
        public void SendHandsTheSelectedNumbersToTheComposer()
        {
            Assert.Contains("已选择:李四,赵六,\n[SmsComposeTask] To: 13800000001;13900000005;\nBody: \n", Run("花名册\n选择列表\n李四\n赵六\n发送\n"));
        }

        [Fact]
        public void SendToFavoritesFromBothBars()
        {
            string favorites = "全部 常用联系人：张三,李四,赵六,\n[SmsComposeTask] To: 10000000;13800000001;13900000005;\n";
            string output = Run("花名册\n群发给所有常用联系人\n选择列表\n王五\n群发给所有常用联系人\n");
            // Three parts means the block appears exactly twice. Selecting the unmarked row first
            // doesn't add it to the favorites send.
            Assert.Equal(3, output.Split("> 群发给所有常用联系人\n[MessageBox]\n" + favorites).Length);
        }

        [Fact]
        public void SendListSendsEveryRowLeft()
        {
            // The row without a number leaves an empty slot between two separators.
            Assert.Contains("全部列表:张三,李四,王五,赵六,\n[SmsComposeTask] To: 10000000;13800000001;;13900000005;\n", Run("花名册\n选择列表\n发送列表中的条目\n"));
        }

        [Fact]
        public void NothingToSendShowsAMessageInsteadOfTheComposer()
        {
            // The list is emptied before sending, and the message is checked just before the final
            // redraw.
            string output = Run("花名册\n选择列表\n删除所有非常用联系人\n张三\n李四\n赵六\n删除\n发送列表中的条目\n");
            Assert.EndsWith("全部列表:\n[MessageBox]\n没有条目可以发送\n", output.Substring(0, output.LastIndexOf("[screen]")));
            Assert.DoesNotContain("SmsComposeTask", output);
        }

        [Fact]
        public void MarkAndUnmarkTheSelectedRows()
        {
            // Marking counts both selected rows even though one was already marked. Rows are drawn
            // in list order, not tap order.
            string output = Run("花名册\n选择列表\n王五\n李四\n标记为常用联系人\n标记为非常用联系人\n");
            Assert.Contains("2个项目标记为 常用联系人\n[screen]\n  爱群发\n  花名册\n  ( ) 张三 | 10000000 | [x] 常用联系人\n"
                + "  (*) 李四 | 13800000001 | [x] 常用联系人\n  (*) 王五 |  | [x] 常用联系人\n", output);
            Assert.Contains("2个项目标记为 非常用联系人\n[screen]\n  爱群发\n  花名册\n  ( ) 张三 | 10000000 | [x] 常用联系人\n"
                + "  (*) 李四 | 13800000001 | [ ] 常用联系人\n  (*) 王五 |  | [ ] 常用联系人\n", output);
        }

        [Fact]
        public void DeleteRemovesTheSelectedRows()
        {
            string output = Run("花名册\n选择列表\n李四\n赵六\n删除\n");
            Assert.Contains("所选条目李四，赵六，已删除\n", output);
            Assert.StartsWith("[screen]\n  爱群发\n  花名册\n  ( ) 张三 | 10000000 | [x] 常用联系人\n  ( ) 王五 |  | [ ] 常用联系人\n  button: 发送 (disabled)\n", LastScreen(output));
        }

        [Fact]
        public void DeleteAllUnmarkedKeepsTheMarkedRows()
        {
            string output = Run("花名册\n选择列表\n删除所有非常用联系人\n");
            Assert.Contains("1个 非常用联系人 条目已删除\n", output);
            Assert.StartsWith("[screen]\n  爱群发\n  花名册\n  ( ) 张三 | 10000000 | [x] 常用联系人\n  ( ) 李四 | 13800000001 | [x] 常用联系人\n"
                + "  ( ) 赵六 | 13900000005 | [x] 常用联系人\n  button:", LastScreen(output));
        }

        [Fact]
        public void AFailedNavigationEndsTheApp()
        {
            // The roster tap throws FileNotFoundException, which ends the app before the next tap
            // is read.
            string output = Run("花名册\n说明\n", "0", null);
            Assert.Contains("> 花名册\n[unhandled] FileNotFoundException: ", output);
            Assert.EndsWith("(the app has ended)\n", output);
            Assert.DoesNotContain("> 说明", output);
        }
    }
}
