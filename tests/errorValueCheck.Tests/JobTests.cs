/*
 * Drives the outlier check end to end by calling the Controller and Model with real WinForms
 * controls and with CSV or TSV text written to a temporary folder. Most tests go through Go, which
 * writes the text, fills both combo boxes, picks cond and rt and runs setDgv with k = 1.5. Go then
 * reads the grid back as comma-joined strings. CloseBoxes wraps any call that may pop up a modal
 * box, closes it and reports its title. The output tests reuse the grid that Go filled and check
 * what writeErrorFile and writeMidFile produce from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

//メッセージボックスを閉じるタイマーが他のテストと混ざらないように順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace errorValueCheck.Tests
{
    //MainViewと同じ順にControllerとModelを呼んで各処理を確かめる
    public class JobTests : IDisposable
    {
        //グループAに3000、グループBに5000の外れ値があり、どちらもグループの最後の行になる
        private const string Data = "id,cond,rt\n1,A,500\n2,A,520\n3,B,610\n4,A,480\n5,B,600\n6,A,510\n7,B,630\n"
            + "8,A,495\n9,B,590\n10,A,505\n11,B,620\n12,B,5000\n13,A,3000\n";

        /// <summary>
        /// Each test instance gets its own random folder, so names like data.csv can be reused in
        /// every test; Dispose deletes the folder and its contents.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Controller ctl = new Controller();
        /// <summary>
        /// Assigned in the constructor because a field initializer cannot refer to the instance
        /// field ctl.
        /// </summary>
        private readonly Model mdl;
        private readonly ComboBox group = new ComboBox();
        private readonly ComboBox latency = new ComboBox();
        /// <summary>
        /// Without the extra new-row that users can add, RowCount and Rows hold only the rows
        /// setDgv put in.
        /// </summary>
        private readonly DataGridView dgv = new DataGridView { AllowUserToAddRows = false };

        public JobTests()
        {
            Directory.CreateDirectory(dir);
            mdl = new Model(ctl);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        //読み込み、グループにcond、反応時間にrt、k = 1.5でGOを押したときと同じ処理
        private string[] Go(string text)
        {
            // Go always overwrites data.csv, so a second call in the same test replaces the first
            // input.
            string path = Write("data.csv", text);
            ctl.SelectColumn(group, path);
            ctl.SelectColumn(latency, path);
            // With the header id,cond,rt, index 1 is cond and index 2 is rt.
            group.SelectedIndex = 1;
            latency.SelectedIndex = 2;
            mdl.setDgv(dgv, group, latency, new TextBox { Text = "1.5" });
            // Skip(1) drops cell 0, the selection column, leaving strings such as "13,A,3000".
            return dgv.Rows.Cast<DataGridViewRow>()
                .Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value))).ToArray();
        }

        //処理中に開いたメッセージボックスを閉じ、その題を返す
        private static List<string> CloseBoxes(Action action)
        {
            List<string> titles = new List<string>();
            // A WinForms timer ticks only while a message loop runs; a modal box runs one, so the
            // box is closed about 200 ms after it opens. ToArray copies OpenForms before any form
            // is closed, because closing changes that collection.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    titles.Add(f.Text);
                    f.Close();
                }
            };
            timer.Start();
            // The timer is disposed even when the action throws, so it cannot close boxes during a
            // later test.
            try { action(); }
            finally { timer.Dispose(); }
            return titles;
        }

        [Fact]
        public void ReadingFillsBothComboBoxesWithTheHeader()
        {
            string path = Write("data.tsv", "id\tcond\trt\n1\tA\t500\n");

            Assert.True(ctl.SelectColumn(group, path));
            Assert.True(ctl.SelectColumn(latency, path));

            Assert.Equal(new[] { "id", "cond", "rt" }, group.Items.Cast<string>());
            Assert.Equal(new[] { "id", "cond", "rt" }, latency.Items.Cast<string>());

            //空のファイルは読み込めない理由をエラーで知らせる
            ComboBox empty = new ComboBox();
            Assert.Equal(new[] { "エラー" }, CloseBoxes(() => ctl.SelectColumn(empty, Write("empty.csv", ""))));
            Assert.Empty(empty.Items);
        }

        [Fact]
        public void GoListsEachGroupsOutliers()
        {
            // A's row is listed first even though B's outlier comes earlier in the file.
            Assert.Equal(new[] { "13,A,3000", "12,B,5000" }, Go(Data));

            //整数部が同じ反応時間も小数まで比べて並べる
            string text = "id,cond,rt\n1,A,1000.9\n2,A,1000.3\n3,A,1000.1\n4,A,1000.2\n5,A,1000.2\n6,A,1000.8\n"
                + "7,A,1000.1\n8,A,1000.3\n9,A,1000.2\n10,A,1000.4\n11,A,1000.3\n";
            // All values share the integer part 1000; only comparing the decimals singles out
            // 1000.8 and 1000.9, which come back in ascending order.
            Assert.Equal(new[] { "6,A,1000.8", "1,A,1000.9" }, Go(text));
        }

        [Fact]
        public void AbnormalityValueNamesTheRowsOfAnUnsortedGroup()
        {
            string[][] data = { new[] { "500" }, new[] { "3000" }, new[] { "510" }, new[] { "490" }, new[] { "505" } };
            List<int> errorIndex = new List<int>();

            // The expected index 1 is the position of 3000 in the unsorted input, not its position
            // after sorting.
            Assert.True(new Math().GetAbnormalityValue(data, 0, 4, 0, 1.5, errorIndex));
            Assert.Equal(new[] { 1 }, errorIndex);
        }

        [Fact]
        public void GoJudgesEachGroupOnItsOwn()
        {
            //Bの3000前後はAやCと混ぜれば外れ値だが、B自身の中では外れ値ではない
            string text = "id,cond,rt\n1,A,500\n2,B,3000\n3,C,500\n4,A,510\n5,B,3050\n6,C,490\n7,A,520\n8,B,2950\n"
                + "9,C,510\n10,A,490\n11,B,3020\n12,C,505\n13,A,505\n14,B,2980\n15,C,495\n16,A,3000\n17,C,9000\n";

            // If the values were pooled, B's rows near 3000 would stand out. Judged within B they
            // do not, while A's 3000 and C's 9000 do.
            Assert.Equal(new[] { "16,A,3000", "17,C,9000" }, Go(text));
        }

        [Fact]
        public void GoStopsWithItsErrorBoxWhenAGroupIsTooSmallForQuartiles()
        {
            // A group of two rows gets one error box and leaves the grid empty.
            List<string> titles = CloseBoxes(() => Go("id,cond,rt\n1,A,500\n2,A,5000\n"));

            Assert.Equal(new[] { "エラー" }, titles);
            Assert.Equal(0, dgv.RowCount);
        }

        [Fact]
        public void SelectAllSetsTheFirstColumnOfEveryRow()
        {
            Go(Data);
            CheckBox cb = new CheckBox { Checked = true };

            // A checked box writes the int 1 into column 0 of every row, and an unchecked one
            // writes 0.
            ctl.CheckSelectAll(cb, dgv);
            Assert.All(dgv.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(1, r.Cells[0].Value));

            cb.Checked = false;
            ctl.CheckSelectAll(cb, dgv);
            Assert.All(dgv.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(0, r.Cells[0].Value));
        }

        [Fact]
        public void KBoxTakesOnlyDigitsDotAndBackspace()
        {
            // Letters and '-' are swallowed, so a negative or textual k cannot be typed. Digits,
            // '.' and backspace pass through.
            foreach (char c in "a-")
            {
                KeyPressEventArgs e = new KeyPressEventArgs(c);
                ctl.InputValue(e);
                Assert.True(e.Handled, c.ToString());
            }
            foreach (char c in "09.\b")
            {
                KeyPressEventArgs e = new KeyPressEventArgs(c);
                ctl.InputValue(e);
                Assert.False(e.Handled, c.ToString());
            }
        }

        [Theory]
        [InlineData(",")]
        [InlineData("\t")]
        public void OutputWritesErrorAndMidFilesIntoTheChosenFolder(string separator)
        {
            Go(Data.Replace(",", separator));
            string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            //すべて選択を外してから、13の行だけグリッドでチェックする（チェックするとtrueが入る）
            ctl.CheckSelectAll(new CheckBox(), dgv);
            dgv.Rows[0].Cells[0].Value = true;

            // The error file lists both outliers even though only row 13 is checked. The mid file
            // drops only the checked row, so ids 1 to 12 remain.
            mdl.writeErrorFile(dgv, outDir, "data");
            mdl.writeMidFile(dgv, outDir, "data", ".csv");

            //誤り値のファイルはタブ区切りの入力でもカンマで区切る
            Assert.Equal(new[] { "id,cond,rt", "13,A,3000", "12,B,5000" },
                File.ReadAllLines(Path.Combine(outDir, "data_error.csv")));
            string[] mid = File.ReadAllLines(Path.Combine(outDir, "data_mid.csv"));
            Assert.Equal("id,cond,rt".Replace(",", separator), mid[0]);
            // Blank lines are ignored and the ids are sorted, so only which rows are written is
            // checked, not their order.
            Assert.Equal(Enumerable.Range(1, 12),
                mid.Skip(1).Where(l => l != "").Select(l => int.Parse(l.Split(separator[0])[0])).OrderBy(i => i));
        }

        [Fact]
        public void OutputKeepsAnExistingFileAsBak()
        {
            Go(Data);
            string old = Write("data_error.csv", "old");

            // The existing data_error.csv must survive as data_error.csv.bak. The new file holds
            // the header plus two outlier rows, which makes 3 lines.
            mdl.writeErrorFile(dgv, dir, "data");

            Assert.Equal("old", File.ReadAllText(old + ".bak"));
            Assert.Equal(3, File.ReadAllLines(old).Length);
        }

        [Fact]
        public void OutputWithoutGoShowsTheGoMessageAndWritesNothing()
        {
            string path = Write("data.csv", Data);
            string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            // The real form is used and its controls are found by name. GO is never pressed, so
            // the grid has no rows when Output runs.
            using (MainView view = new MainView())
            {
                view.Show();
                view.Controls["txtInputPash"].Text = path;
                ((Button)view.Controls["btnReadFile"]).PerformClick();
                ((ComboBox)view.Controls["cmbLatency"]).SelectedIndex = 2;
                view.Controls["txtOutputPash"].Text = outDir;
                Button output = (Button)view.Controls["btnOutput"];

                //マウスで押したときと同じくMouseDownの後にClickを起こす
                List<string> titles = CloseBoxes(() =>
                {
                    // OnMouseDown is protected and is reached through reflection, because
                    // PerformClick raises only Click.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(output, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    output.PerformClick();
                });

                Assert.Equal(new[] { "エラー" }, titles);
                Assert.Empty(Directory.GetFiles(outDir));
            }
        }
    }
}
