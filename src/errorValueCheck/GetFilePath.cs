/*
 * Shows standard Windows dialogs and returns the chosen folder or file path as a string, or a
 * fixed message when the user does not confirm with OK. Callers tell a cancel from a real path by
 * comparing the result with that text, as Controller's validation does.
 */
using System.Windows.Forms;

namespace errorValueCheck
{
    //読み込みファイルまたはフォルダのパスをダイアログで取得するクラス
    class GetFilePath
    {
        #region フォルダ選択ダイアログを使ってフォルダのパスを取得するメゾット
        /// <summary>
        /// The dialog is shown with f as its owner, so it stays modal to that form.
        /// </summary>
        internal string WindowSelect(Form f, string text)
        {
            //フォルダ選択ダイアログをフォームで
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            //フォルダ選択の文字列
            fbd.Description = text;

            //新しいフォルダボタンを表示する
            fbd.ShowNewFolderButton = true;

            //ダイアログが正常に選択されたとき以外の条件分岐
            if (fbd.ShowDialog(f) != DialogResult.OK)
            {
                // Any result other than OK, including Cancel, gives this text, the same one
                // Controller checks for.
                return "パスを指定してください";
            }

            //選択されたパスを返す
            return fbd.SelectedPath;
        }
        #endregion

        #region ファイル選択ダイアログを使ってファイルのフルパスを取得するメゾット
        internal string FileSelect() {

            OpenFileDialog ofd = new OpenFileDialog();

            //ファイルの選択を促すメッセージの文字列
            ofd.Title = "開くファイルを選択してください";

            //ディレクトリを記録しないようにする
            ofd.RestoreDirectory = true;

            //ファイルを開くが無選択で終了した以外の条件
            if (ofd.ShowDialog() != DialogResult.OK) return "パスを指定してください";

            //ファイルをフルパスで返す
            return ofd.FileName;
        }
        #endregion

        #region 選択したファイルパスでを取得して末尾にファイル名を付けるメゾット
        internal string SaveFilePath()
        {
            SaveFileDialog sfd = new SaveFileDialog();

            //デフォルトで表示されるファイル名
            sfd.FileName = "新しいファイル.csv";

            //デフォルトで表示されているフォルダ
            sfd.InitialDirectory = @"C:\";

            //ファイルの種類
            sfd.Filter =
                "CSVファイル(*.csv *.CSV)|*.csv;*.csv";

            //既定で選択されるファイルの種類
            sfd.FilterIndex = 2;

            //ファイルダイアログのタイトル
            sfd.Title = "保存先のファイルを選択してください";

            //ディレクトリを保存しないようにする
            sfd.RestoreDirectory = true;

            //ダイアログが正常に選ばれなかった場合
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                // The cancel text here differs from the one WindowSelect and FileSelect return.
                return "ファイルパスを選択してください。";
            }

            //ファイルをフルパスで返す
            return sfd.FileName;
        }
        #endregion
    }
}
