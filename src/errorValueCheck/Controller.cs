/*
 * Sits between the form and the rest of the program: it checks user input before any work starts,
 * fills combo boxes with the header fields of the chosen file, sets the delete checkboxes in a
 * grid, and passes dialog requests on to GetFilePath. File reading goes through its public
 * ReadFile instance, which Model also reaches through the controller to get the loaded lines, so
 * both share one rf. The two validation methods return true when there is an error and show the
 * message themselves; GoFormInputError sets the caller's flag that OutputValidationError later
 * requires.
 */
using System;

using System.Windows.Forms;

namespace errorValueCheck
{
    //アプリケーションのデータの調整を行うクラス
    class Controller
    {
        //計算とファイル選択を担当するクラス
        private Model mainModel;
        private GetFilePath filePath;

        //ファイルを読み取るメゾットを持ったクラス
        public ReadFile rf;

        //クラスのインスタンスを生成する
        public Controller()
        {
            // Model receives this controller before rf is assigned; its constructor only stores
            // the reference, and its methods read cn.rf later, by which time rf is set.
            this.mainModel = new Model(this);
            this.filePath = new GetFilePath();
            this.rf = new ReadFile();
        }

        //与えられたコンボボックスにファイルのヘッダーを書き込む
        public bool SelectColumn(ComboBox data, string inputFilePash)
        {
            //与えられたファイルの絶対パスが指定されていないとき
            if (inputFilePash == "")
            {
                // An empty path returns false with no message, unlike the missing-file case below.
                return false;
            }


            //入力のファイルパスで指定したファイルが存在するかチェック
            if (!System.IO.File.Exists(inputFilePash))
            {
                //入力のファイルパスで指定したファイルが存在しなかったら
                //エラーを出して終了
                MessageBox.Show("指定されたファイルが見つかりませんでした。"
                    , "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);

                //計算は実行できないのでfalseを返して使った条件分岐でbreakさせる
                return false;
            }

            //コンボボックスのアイテムをクリアしてヘッダーを書き込みながら追加
            data.Items.Clear();
            // Model forwards to rf.addCmbHeder, which also caches every line of the file in
            // rf.OneFileLine for Model.setDgv; if reading fails it shows its own message and
            // leaves the box empty, and this method still returns true.
            mainModel.addCmbHeder(data, inputFilePash);
            return true;
        }

        //テキストボックスの値を検証する
        public void InputValue(KeyPressEventArgs e)
        {
            //文字コードが0から9、バックスペース、ピリオドのみ受け付ける。それ以外は入力不可
            if ((e.KeyChar < (char)Keys.D0 || (char)Keys.D9 < e.KeyChar)
                && e.KeyChar != (char)Keys.Back && e.KeyChar != '.')
            {
                // Keys.D0 and Keys.D9 have the codes of '0' and '9', and Keys.Back is backspace,
                // so '5', '.' and backspace pass while 'a' or '-' are swallowed by setting
                // Handled.
                e.Handled = true;
            }
        }

        //チェックボックスをクリックしたときにdatagridviewのチェックボックスの値を変更する
        public void CheckSelectAll(CheckBox cb, DataGridView dg)
        {
            //チェックボックスをクリックした時に以下を実行
            if (cb.Checked)
            {
                //countの値がデータグリッドビューの行数未満の時繰り返し
                for (int i = 0; i < dg.RowCount; i++)
                {
                    //チェックボックスをクリックしたらすべての行に1が入る
                    dg.Rows[i].Cells[0].Value = 1;
                }
            }
            else
            {
                //コードの意味は上記のifの逆
                for (int i = 0; i < dg.RowCount; i++)
                {
                    // Column 0 is the checkbox column that Model.setDgv adds first; Model.dataLine
                    // reads it with Convert.ToBoolean, so 1 counts as checked and 0 as unchecked.
                    dg.Rows[i].Cells[0].Value = 0;
                }
            }
        }

        //計算ボタンを押したときに先に入力の可不可を判定する
        public bool GoFormInputError(string inputPash, string k ,ComboBox group,ComboBox latency,ref bool goFlag)
        {
            // The second string is the placeholder GetFilePath returns when its dialog is
            // cancelled, so a cancelled selection counts as no path.
            if (inputPash == "" || inputPash == "パスを指定してください")
            {
                MessageBox.Show("入力フォルダが指定されていません", "エラー"
                 , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }

            // Compares positions, so this works because both combo boxes are filled from the same
            // header list; equal indexes would make the grouping column also the latency column.
            if(group.SelectedIndex == latency.SelectedIndex)
            {
                MessageBox.Show("グループと反応時間が同じ項目が選択されています。", "エラー"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }

            //入力フォームが空白だったら処理メゾットを起動しないで終了
            if (k == "")
            {
                MessageBox.Show("kが指定されていません。", "エラー"
                 , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }

            //小数点が二つ以上含まれていないか検証
            if (k.Length - k.Replace(".", "").Length >= 2)
            {
                // The length difference counts the dots: "1.2.3" is 5 long and 3 without dots,
                // giving 2, which is rejected; "0.5" gives 1 and passes.
                MessageBox.Show("kの値が不正です", "エラー"
                 , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            // goFlag changes only when every check passes; on an error it keeps its earlier value.
            // The return is inverted: false means the input is usable.
            goFlag = true;
            return false;
        }

        //出力ボタンの検証
        public bool OutputValidationError(string outputPash, bool goFlag)
        {
            //出力ファイルが指定されていなかったら終了
            if (outputPash == "" || outputPash == "パスを指定してください")
            {
                MessageBox.Show("出力フォルダが指定されていません", "エラー"
                 , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            // The output must be an existing folder; Directory.Exists returns false for a path
            // that names a file.
            if (System.IO.Directory.Exists(outputPash) == false)
            {
                //入力のファイルパスで指定したファイルが存在しなかったら
                //エラーを出して終了
                MessageBox.Show("指定された出力フォルダは存在しません", "エラー"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }

            //Goボタンがまだ起動されてない場合は終了
            if (goFlag == false)
            {
                MessageBox.Show("GOボタンが押されていません\nGOボタンを押してから出力ボタンを押してください", "エラー"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            
            return false;
        }

        //ファイルのフルパスを渡す
        public string FileSelect()
        {
            // Returns the full path, or on cancel the placeholder text that GoFormInputError
            // treats as no path.
            return this.filePath.FileSelect();
        }

        //指定したフォルダのパスを渡す
        public string WindowSelect(Form f,string text)
        {
            return this.filePath.WindowSelect(f, text);
        }
    }
}
