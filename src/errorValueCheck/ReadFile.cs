/*
 * Loads a delimited text file into memory and hands its header fields to a combo box. readFile
 * returns all lines, or a two-element array of the marker "error" and a message; Heder stores that
 * result in the public OneFileLine, which Model later reads for the header and data rows, and
 * addCmbHeder checks the marker before filling the box. Fields are split on both comma and tab, so
 * either separator works.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace errorValueCheck
{
    //ファイルを読み込み、csvとtsvに対応する
    class ReadFile
    {
        //読み込んだファイルを配列に
        public string[] OneFileLine;

        //コンボボックスのアイテムにcsvのヘッダーを追加するメゾット
        public void addCmbHeder(ComboBox data, string inputFilePash)
        {
            //ファイルから抽出したヘッダーを取得する
            string[] csvHeder = this.Heder(inputFilePash);

            //読み込んだファイルに問題がある場合
            if (csvHeder[0] == "error")
            {
                //読み込みに失敗した理由とともにメッセージボックスを表示する（エラー時）
                MessageBox.Show(csvHeder[1], "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On error the box stays empty, since the caller cleared it before this call.
                return;
            }

            //引数で受け取ったコンボボックスにヘッダーを追加する
            foreach (string c in csvHeder)
            {
                data.Items.Add(c);
            }

            // Selecting the first field means SelectedIndex is 0, not -1, after a successful load.
            data.SelectedIndex = 0;          
        }
 
        //ファイルのヘッダーを抽出するメゾット
        private string[] Heder(string inputPash)
        {
            //ファイルを開いて中身ごと返値として受け取る
            OneFileLine = this.readFile(inputPash);

            //値のアドレスのコピーだと元の値が変わってしまうので配列の値のコピーを使う
            string[] lines = new string[OneFileLine.Length];
            // OneFileLine keeps the full lines for Model, or the error pair when reading failed.
            OneFileLine.CopyTo(lines, 0);

            //読み取れない場合
            if (lines[0] == "error")
            {
                return lines;
            }

            //ヘッダーをカンマとタブで区切る
            string[] heder = lines[0].Split(',', '\t');
            // The first line alone gives the header, split on both comma and tab.
            return heder;
        }

        //csvファイルを開く
        private string[] readFile(string inputPash)
        {
            // Lines are read with the platform default encoding, each without its line ending.
            List<string> oneFileLine = new List<string>();

            try
            {
                //StreamReaderでファイルを開く
                StreamReader cReader =
                    new StreamReader(inputPash, System.Text.Encoding.Default);

                //最後までファイルを読み込む
                while (cReader.EndOfStream == false)
                {
                    //1行ごとにリストに追加していく
                    oneFileLine.Add(cReader.ReadLine());
                }
                //開いたファイルを閉じる処理を忘れずに
                cReader.Close();
            }

            //読み込むファイルが無い場合
            catch (FileNotFoundException)
            {
                // Errors are returned as data, marker first and message second, for addCmbHeder to
                // show.
                return new string[] { "error", "指定されたファイルが見つかりませんでした" };
            }

            //開いているファイルを読み込もうとした場合
            catch (IOException)
            {
                // Any other I/O failure, such as the file being locked, is reported with this
                // message.
                return new string[] { "error", "指定されたファイルを開いているアプリケーションを閉じてください" };
            }

            //ファイルが空の場合
            if (oneFileLine.Count == 0)
            {
                // An empty file is reported the same way as a failed read.
                return new string[] { "error", "指定されたファイルは空です" };
            }

            //読み込んだファイルを配列に変換し、返値に
            return oneFileLine.ToArray();
        }    
    }
}
