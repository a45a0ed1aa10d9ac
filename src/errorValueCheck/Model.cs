/*
 * Turns the lines cached in the controller's ReadFile into a grid of flagged rows and writes two
 * CSV-style files from it. setDgv splits each data line on comma or tab, sorts the rows by the
 * chosen group column, cuts them into groups of equal group values, orders each group by numeric
 * latency, and passes each group with k to GetAbnormalityValue; the row indexes it collects are
 * copied into the grid by writeDataGridView. arrList, samples and counter live on between calls,
 * so setDgv must run before writeMidFile, which writes every arrList row except those matching a
 * checked grid row, while writeErrorFile writes all grid rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;

namespace errorValueCheck
{
    //おもに計算をしているクラス
    class Model
    {
        //コントローラーのインスタンスcontrollerを入れる変数
        private Controller cn;

        //Datagridviewを配列で解釈するときに使うカウンター
        private int counter;

        //読み込んだファイルを格納する配列
        private string[][] arrList;

        //計算に使うデータを格納するList
        private List<Sample> samples = new List<Sample>();

        //コンストラクタでコントローラーのインスタンスを引数に受け取る
        public Model(Controller c) { cn = c; }

        //コンボボックスのアイテムにファイルのヘッダーを追加する。
        public void addCmbHeder(ComboBox data, string inputFilePash)
        {
            cn.rf.addCmbHeder(data, inputFilePash);
        }

        //datagridviewに計算結果を書き込む
        public void writeDataGridView(DataGridView d, List<int> writeLine
            , string[][] sortData, int startIndex, int endIndex)
        {
            //入力ファイルから切り出した単語を配列で繰り返し処理をする。
            for (int i = 0; i < writeLine.Count; i++)
            {
                //入力ファイルから切り出した単語をdatagridviewで繰り返し処理をする
                for (int j = startIndex; j <= endIndex; j++)
                {
                    //入力ファイルの行と計算結果の行が一致した場合
                    if (j == writeLine[i])
                    {
                        //行数を増しする
                        d.Rows.Add();

                        //datagridviewに値を転記する
                        for (int k = 0; k < sortData[i].Length; k++)
                        {
                            // Cell k+1 skips the checkbox column at index 0; the values come from
                            // row j of sortData, the row whose index matched.
                            d.Rows[counter].Cells[k + 1].Value = sortData[j][k];
                        }
                        // counter is the grid row index for the next added row; setDgv resets it,
                        // so rows from all groups of one run are appended in order.
                        counter++;

                        //一致する計算結果の行が見つかったら終わり
                        break;
                    }
                }
            }           
        }

        //datagridviewに値を設定
        public void setDgv(DataGridView d, ComboBox groupColumn
            , ComboBox latencyColumn, TextBox k)
        {
            //与えられたデータグリッドビューをクリア
            d.Rows.Clear();

            //データグリッドビューのカラムをクリア
            d.Columns.Clear();

            //datagridviewに書き込む行のカウンターを初期化
            counter = 0;

            //計算に使うデータのリストを初期化
            samples.Clear();

            //ファイルから切り出した二次元配列を初期化
            if (arrList != null)
                Array.Clear(arrList, 0, arrList.Length);


            //チェックボックスのカラム

            DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();
            // The checkbox column goes in first so it is column 0, which CheckSelectAll, dataLine
            // and both writers count on.
            d.Columns.Add(column);
            d.Columns[0].HeaderText = "削除";

            //datagridviewのカラムヘッダーを入力ファイルから切り出した単語をで書き換える
            string[] header = cn.rf.OneFileLine[0].Split(',', '\t');
            foreach(string h in header)
            {
                // Each header field becomes a column with that name and header text, so grid
                // column i+1 holds field i of a data row.
                d.Columns.Add(h, h);              
            }

            //入力ファイルから読み取った単語を二次元リストに格納していく
            List<List<string>> twoList = new List<List<string>>();

            //計算に使う数学系のメゾットを持ってるクラスのインスタンスを作る
            Math m = new Math();

            //カウントを始めるのは0ではなく1
            //ヘッダーは計算に使わないので省く
            for (int i = 1; i < cn.rf.OneFileLine.Length; i++)
            {
                //入力配列から切り出した単語を一時的に格納するリストを作る
                List<string> cutList = new List<string>();

                //入力ファイルを切り出す前の行から切り抜かれた単語を返してもらう
                string[] words = cn.rf.OneFileLine[i].Split(',', '\t');

                //切り抜かれた単語の分繰り返す
                for (int j = 0; j < words.Length; j++)
                {
                    //切り抜いた単語を入力ファイル一時格納リストに追加する
                    cutList.Add(words[j]);
                }

                //一時格納リストを二次元配列に追加する
                twoList.Add(cutList);
            }

            //配列はリストよりもインデックス番号の指定がしやすいので配列に変換
            arrList = twoList.Select(a => a.ToArray()).ToArray();

            //選択されたカラムを元に反応時間の分類をするために並び替えをしている
            Array.Sort(arrList, new MyComparer<string>(groupColumn.SelectedIndex));

            //並び替えを行った配列から、反応時間の分類を取り出す
            int[] group = this.generateGroup(groupColumn.SelectedIndex, arrList);

            //ファイルの入力値の分だけ繰り返す
            for (int i = 0; i < arrList.Length; i++)
            {
                //Sample構造体の変数
                Sample sample = new Sample();

                //入力ファイルを切り出した単語を構造体に代入
                sample.singleData = arrList[i];

                //反応時間の列を構造体に代入
                sample.latencyData = Convert.ToDouble(arrList[i][latencyColumn.SelectedIndex]);
                
                //データを格納したリストに追加する
                samples.Add(sample);
            }

            //反応時間のグループを二個ずつ取り出す
            for (int i = 0; i < group.Length; i+=2)
            {
                //二次元配列を分類した列毎に並び替え
                Array.Sort(arrList, group[i], group[i + 1] - group[i] + 1
                    , new MyComparer<string>(latencyColumn.SelectedIndex));

                //リスト構造体を分類した列毎に並び替え
                samples.Sort(group[i], group[i + 1] - group[i] + 1, new MyComparer2());
            }

            //入力ファイルを格納した二次元リストを削除する
            twoList.Clear();

            //Sample構造体を格納したListを二次元リストに書き換える
            for (int i = 0; i < samples.Count; i++)
            {
                //単語を写す一時的なリスト
                List<string> samplewords = new List<string>();

                //構造体の中から１行分の単語を取り出す
                string[] sampleWords = samples[i].singleData;

                //1行分の単語の分繰り返し
                for (int j = 0; j < sampleWords.Length; j++)
                {
                    //一時的なリストに追加していく
                    samplewords.Add(sampleWords[j]);
                }

                //単語が格納された一時的なリストを二次元リストに追加する
                twoList.Add(samplewords);
            }

            //二次元配列を初期化
            if (arrList != null)
                Array.Clear(arrList, 0, arrList.Length);

            //二次元リストを二次元配列に変換
            arrList = twoList.Select(a => a.ToArray()).ToArray();

            // By now arrList has been rebuilt from samples, so its order is numeric latency within
            // each group, and group holds start and end index pairs into it; k has passed
            // InputValue and GoFormInputError, so it has only digits and at most one dot.
            double p = Convert.ToDouble(k.Text);

            //誤り値で書き込む行を特定する
            List<int> writeLine = new List<int>();

            //グループ一つずつ計算
            for (int i = 0; i < group.Length; i += 2)
            {
                //入力ファイルから切り出した単語を配列に格納する型で結果を受け取る
                bool normality = m.GetAbnormalityValue(arrList, group[i], group[i + 1], latencyColumn.SelectedIndex, p, writeLine);
                // A false result stops all later groups, but rows already added for earlier groups
                // stay in the grid; the one writeLine list is shared by every group, and
                // writeDataGridView only writes indexes inside the current group's range.
                if (!normality) return;

                //datagridviewに入力ファイルから切り出した単語で計算した結果を格納する
                writeDataGridView(d, writeLine, arrList, group[i], group[i + 1]);
            }
        }

        //誤り値の出力
        public void writeErrorFile(DataGridView dgv, string outPash, string fileName)
        {
            // With outPash "out" and fileName "data" this gives "out\data_error.csv".
            string path = Path.Combine(outPash, $"{fileName}_error.csv");

            // Any existing file is renamed to .bak first, so the append-mode writer below starts a
            // new file; if the rename fails, a message is shown and writing appends to the old
            // file.
            this.creatBak(path);

            //ファイルストリームを作る
            StreamWriter sw = new StreamWriter(path, true);

            //datagridviewの行数を取り出す
            int rowsCount = dgv.Rows.Count;

            //誤り値と正常値のヘッダーを行と同じくカンマ区切りで書き込む
            sw.WriteLine(String.Join(",", cn.rf.OneFileLine[0].Split(',', '\t')));

            //1行ずつ資料を書き込んでいく   
            for (int i = 0; i < rowsCount; i++)
            {
                List<string> cells = new List<string>();

                // j starts at 1 to skip the checkbox column, and dgv[j, i] addresses column j of
                // row i.
                for (int j = 1; j < dgv.Columns.Count; j++)
                {
                    cells.Add(dgv[j, i].Value.ToString());
                }

                //１行分の配列をストリームに追加
                string dataline = String.Join(",", cells);
                sw.WriteLine(dataline);
            }

            sw.Close();
        }

        //計算後の正常値の出力
        public void writeMidFile(DataGridView dgv,
            string outPash, string fileName, string extension)
        {
            // The extension is supplied by the caller and follows "_mid", for example
            // "data_mid.csv".
            string path = Path.Combine(outPash, $"{fileName}_mid{extension}");

            this.creatBak(path);

            //try-catchでファイルが開かれている場合のエラーを拾う
            //ファイルストリームを作る
            try
            {
                StreamWriter sw = new StreamWriter(path, true);

                //datagridviewの行数を取り出す
                int rowsCount = dgv.Rows.Count;

                // The header line is written as read, keeping its original separators.
                sw.WriteLine(cn.rf.OneFileLine[0]);

                //入力ファイル行数
                for (int j = 0; j < arrList.Length; j++)
                {
                    //カンマの位置でタブ区切りなのかカンマ区切りなのかを条件分岐する
                    int dataType = cn.rf.OneFileLine[j].IndexOf(",");

                    // A row is written unless it equals some checked grid row.
                    bool writeFlag = true;
                    // dataline gets a separator after every field, trailing one included, for
                    // example "a,1.2," for comma input, matching the format dataLine builds.
                    string dataline = "";

                    //入力ファイルから取り出した単語
                    for (int k = 0; k < arrList[j].Length; k++)
                    {
                        //1行単位の文字列を作る
                        dataline += arrList[j][k] + this.getDataType(dataType);
                    }

                    //データグリッドビューの件数分連判
                    for (int i = 0; i < rowsCount; i++)
                    {
                        //datagridviewと入力ファイルの行が一致したら
                        if (dataline == this.dataLine(dgv, i, dataType))
                        {
                            //できたファイルにかかないフラグを立てる
                            writeFlag = false;
                            // One matching checked row is enough to leave this line out.
                            break;
                        }
                    }
                    //正常値のファイルを作る
                    if (writeFlag)
                    {
                        sw.WriteLine(dataline);
                    }

                }

                // Ends the file with an empty line after the data.
                sw.WriteLine();
                sw.Close();

            }
            catch (IOException)
            {
                // Covers failures while opening or writing the output, such as the file being held
                // open elsewhere.
                MessageBox.Show("出力先のファイルが他のアプリに開かれているようです。\n"
                   + "アプリを閉じて再度実行してくださ。","エラー",MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rebuilds grid row j in the same form as writeMidFile's dataline, with a separator after
        /// each cell; an unchecked row gives "", which never equals a non-empty line, so only
        /// checked rows can remove a line.
        /// </summary>
        private string dataLine(DataGridView dgv, int j , int dataType)
        {
            //比較用の値はデータグリッドの1列目に書き込まれている。
            string line = "";

            //datagridviewの最初の列が１またはチェックされた値の場合
            if (Convert.ToBoolean(dgv.Rows[j].Cells[0].Value))
            {
                //次のリストをスコープした
                List<string> cells = new List<string>();

                //最初のチェックボックス列以外をforで取り出す
                for (int i = 1; i < dgv.Columns.Count; i++)
                {
                    // Cells from column 1 on, so the checkbox value never becomes part of the
                    // compared text.
                    cells.Add(dgv.Rows[j].Cells[i].Value.ToString());
                }

                //リストの中身を文字列に結合する
                for (int k = 0; k < cells.Count; k++)
                {
                    line = line + cells[k] + this.getDataType(dataType);
                }
            }
            return line;
        }

        /// <summary>
        /// dataType is a position from IndexOf(","): a positive position gives a comma, while -1
        /// (no comma) or 0 gives a tab.
        /// </summary>
        private string getDataType(int dataType)
        {
            if (dataType > 0)
            {
                return ",";
            }
            else
            {
                return "\t";
            }            
        }

        //反応時間の列から切り抜いたデータ配列を元に分類ごとに数値を切り出すメゾット
        private int[] generateGroup(int groupColumn, string[][] groupList)
        {
            //反応時間の分類を格納してくリスト
            List<int> groupCount = new List<int>();

            //一番目の繰り返し
            for (int i = 0; i < groupList.Length; i++)
            {
                //二番目の繰り返し
                for (int j = i; j < groupList.Length; j++)
                {
                    //分類列の値がiとjで等しくないとき
                    if (!groupList[i][groupColumn].Equals(groupList[j][groupColumn]))
                    {
                        //反応時間のグループをリストに追加していく
                        groupCount.Add(i);
                        // The rows are sorted by the group column, so each change of value closes
                        // a group: for values A,A,B,B,B,C at rows 0 to 5 the pairs (0,1) and (2,4)
                        // are added here and the last group is added after the loop, giving
                        // 0,1,2,4,5,5.
                        groupCount.Add(j - 1);

                        //分類が終わったところから再開する
                        i = j - 1;
                        // Setting i to j-1 lets the loop's i++ resume at j, the first row of the
                        // next group.
                        break;
                    }
                }
            }

            //分類が一つしかない場合は全体を一つのグループにする
            if (groupCount.Count == 0)
            {
                // With one group value the whole array is one range; an empty array gives 0 and
                // -1.
                return new int[] { 0, groupList.Length - 1 };
            }

            //リストの最後の値に1をたしたら最後のグループの始まりのインデックスになる
            groupCount.Add(groupCount[groupCount.Count - 1] + 1);

            //最後のグループの終わりは二次元配列の最後の行
            groupCount.Add(groupList.Length - 1);

            //リストを配列に変換して値を返す
            return groupCount.ToArray();
        }

        //反応時間の差で比較する
        private static int CompareByLatency(Sample a, Sample b)
        {
            return Convert.ToInt16(a.latencyData - b.latencyData);
        }

        //書き込みファイルを指定した列で分類するクラス
        protected class MyComparer<T> : IComparer<T[]>
            where T : IComparable
        {
            //比較する列
            private int columnData;

            //コンストラクタでコンパレータを作る
            public MyComparer(int column) { columnData = column; }

            //指定した列の値で比較する
            public int Compare(T[] x, T[] y)
            {
                // For strings CompareTo orders by the current culture, so numbers stored as text
                // sort as text, "10" before "9".
                return x[columnData].CompareTo(y[columnData]);
            }
        }

        //すでにあるファイルをリネームする
        //ファイルを新規に作成するとき、すでにあるファイルを消さないで
        //上書きを防止する処理
        private void creatBak(string fileName)
        {
            // The backup name appends ".bak" to the full name, as in "data_error.csv.bak".
            string exten = fileName + ".bak";
            // Only an existing output file is backed up; an older backup is deleted first, since
            // File.Move fails if the target exists.
            if (File.Exists(fileName))
            {
                //すでにある可能性のある拡張子を消す
                if (File.Exists(exten))
                { File.Delete(exten); }

                //ファイルの拡張子を変更
                try
                {
                    File.Move(fileName, exten);
                }
                catch(IOException)
                {
                    // The message is shown, but the caller still goes on to open the same path.
                    MessageBox.Show("出力先のファイルが他のアプリに開かれているようです。"
                        + "\nアプリを閉じて再度実行してくださ。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
