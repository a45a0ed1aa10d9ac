/*
 * Runs a fixed-size window for flagging outlier rows in a data file and exporting the results.
 * Reading a file fills the group and latency drop-downs through the controller, and the model
 * fills the grid with detected rows using the chosen columns and the k value. The Go and Output
 * buttons split each press across two events: MouseDown or an Enter key press validates the inputs
 * and records the result in goFlag or outPutError, and Click then does the work only if that flag
 * allows it. goFlag is shared by both buttons and is cleared whenever a file is read or a new
 * input path is chosen, so Go must succeed again before output.
 */
using MathNet.Numerics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using errorValueCheck.Properties;

namespace errorValueCheck
{
    public class MainView : Form
    {
        private IContainer components;
        private DataGridView dgvOutlier;
        private CheckBox cbAllSelect;
        private Button btnReadFile;
        private Button btnImputPash;
        private Label lbInPutPash;
        private TextBox txtInputPash;
        private Button btnOutputPash;
        private Label lbOutPutPush;
        private TextBox txtOutputPash;
        private Button btnGo;
        private Label label1;
        private TextBox tbKValue;
        private Label label4;
        private Button btnOutput;
        private ComboBox cmbGroup;
        private Label label5;
        private Label label6;
        private ComboBox cmbLatency;

        /// <summary>
        /// The controller validates input, shows the file and folder pickers, and fills the column
        /// lists; the model is built around it and fills the grid and writes the files.
        /// </summary>
        private Controller mainCtl;
        private Model mainMdl;

        /// <summary>
        /// Set by the Output button's MouseDown or Enter handler when validation fails; it makes
        /// the next Output click return without writing.
        /// </summary>
        private bool outPutError = false;
        /// <summary>
        /// True only after a Go press has passed validation; Output is validated against this value
        /// too.
        /// </summary>
        private bool goFlag = false;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dgvOutlier = new DataGridView();
            this.cbAllSelect = new CheckBox();
            this.btnReadFile = new Button();
            this.btnImputPash = new Button();
            this.lbInPutPash = new Label();
            this.txtInputPash = new TextBox();
            this.btnOutputPash = new Button();
            this.lbOutPutPush = new Label();
            this.txtOutputPash = new TextBox();
            this.btnGo = new Button();
            this.label1 = new Label();
            this.tbKValue = new TextBox();
            this.label4 = new Label();
            this.btnOutput = new Button();
            this.cmbGroup = new ComboBox();
            this.label5 = new Label();
            this.label6 = new Label();
            this.cmbLatency = new ComboBox();
            ((ISupportInitialize)(this.dgvOutlier)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvOutlier
            // 
            this.dgvOutlier.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOutlier.Location = new System.Drawing.Point(12, 212);
            this.dgvOutlier.MultiSelect = false;
            this.dgvOutlier.Name = "dgvOutlier";
            this.dgvOutlier.RowTemplate.Height = 21;
            this.dgvOutlier.Size = new System.Drawing.Size(638, 191);
            this.dgvOutlier.TabIndex = 0;
            // 
            // cbAllSelect
            // 
            this.cbAllSelect.AutoSize = true;
            this.cbAllSelect.Location = new System.Drawing.Point(96, 410);
            this.cbAllSelect.Name = "cbAllSelect";
            this.cbAllSelect.Size = new System.Drawing.Size(77, 16);
            this.cbAllSelect.TabIndex = 8;
            this.cbAllSelect.Text = "すべて選択";
            this.cbAllSelect.UseVisualStyleBackColor = true;
            this.cbAllSelect.CheckedChanged += new EventHandler(this.cbAllSelect_CheckedChanged);
            // 
            // btnReadFile
            // 
            this.btnReadFile.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnReadFile.ForeColor = System.Drawing.Color.Black;
            this.btnReadFile.Location = new System.Drawing.Point(9, 62);
            this.btnReadFile.Margin = new Padding(2);
            this.btnReadFile.Name = "btnReadFile";
            this.btnReadFile.Size = new System.Drawing.Size(106, 34);
            this.btnReadFile.TabIndex = 17;
            this.btnReadFile.Text = "読み込み";
            this.btnReadFile.UseVisualStyleBackColor = true;
            this.btnReadFile.Click += new EventHandler(this.btnReadFile_Click);
            // 
            // btnImputPash
            // 
            this.btnImputPash.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnImputPash.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btnImputPash.Location = new System.Drawing.Point(588, 17);
            this.btnImputPash.Margin = new Padding(2);
            this.btnImputPash.Name = "btnImputPash";
            this.btnImputPash.Size = new System.Drawing.Size(64, 34);
            this.btnImputPash.TabIndex = 16;
            this.btnImputPash.Text = "参照";
            this.btnImputPash.UseVisualStyleBackColor = true;
            this.btnImputPash.Click += new EventHandler(this.btnImputPash_Click);
            // 
            // lbInPutPash
            // 
            this.lbInPutPash.AutoSize = true;
            this.lbInPutPash.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lbInPutPash.ForeColor = System.Drawing.Color.Black;
            this.lbInPutPash.Location = new System.Drawing.Point(8, 24);
            this.lbInPutPash.Margin = new Padding(2, 0, 2, 0);
            this.lbInPutPash.Name = "lbInPutPash";
            this.lbInPutPash.Size = new System.Drawing.Size(105, 20);
            this.lbInPutPash.TabIndex = 15;
            this.lbInPutPash.Text = "入力ファイル";
            // 
            // txtInputPash
            // 
            this.txtInputPash.Font = new System.Drawing.Font("MS UI Gothic", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtInputPash.Location = new System.Drawing.Point(115, 19);
            this.txtInputPash.Margin = new Padding(2);
            this.txtInputPash.Name = "txtInputPash";
            this.txtInputPash.Size = new System.Drawing.Size(469, 25);
            this.txtInputPash.TabIndex = 14;
            // 
            // btnOutputPash
            // 
            this.btnOutputPash.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnOutputPash.ForeColor = System.Drawing.Color.Black;
            this.btnOutputPash.Location = new System.Drawing.Point(587, 432);
            this.btnOutputPash.Margin = new Padding(2);
            this.btnOutputPash.Name = "btnOutputPash";
            this.btnOutputPash.Size = new System.Drawing.Size(64, 34);
            this.btnOutputPash.TabIndex = 20;
            this.btnOutputPash.Text = "参照";
            this.btnOutputPash.UseVisualStyleBackColor = true;
            this.btnOutputPash.Click += new EventHandler(this.btnOutputPash_Click);
            // 
            // lbOutPutPush
            // 
            this.lbOutPutPush.AutoSize = true;
            this.lbOutPutPush.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lbOutPutPush.ForeColor = System.Drawing.Color.Black;
            this.lbOutPutPush.Location = new System.Drawing.Point(7, 439);
            this.lbOutPutPush.Margin = new Padding(2, 0, 2, 0);
            this.lbOutPutPush.Name = "lbOutPutPush";
            this.lbOutPutPush.Size = new System.Drawing.Size(106, 20);
            this.lbOutPutPush.TabIndex = 19;
            this.lbOutPutPush.Text = "出力フォルダ";
            // 
            // txtOutputPash
            // 
            this.txtOutputPash.Font = new System.Drawing.Font("MS UI Gothic", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtOutputPash.ForeColor = System.Drawing.Color.Black;
            this.txtOutputPash.Location = new System.Drawing.Point(114, 434);
            this.txtOutputPash.Margin = new Padding(2);
            this.txtOutputPash.Name = "txtOutputPash";
            this.txtOutputPash.Size = new System.Drawing.Size(469, 25);
            this.txtOutputPash.TabIndex = 18;
            // 
            // btnGo
            // 
            this.btnGo.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnGo.ForeColor = System.Drawing.Color.Black;
            this.btnGo.Location = new System.Drawing.Point(11, 116);
            this.btnGo.Margin = new Padding(2);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(640, 55);
            this.btnGo.TabIndex = 21;
            this.btnGo.Text = "GO!";
            this.btnGo.UseVisualStyleBackColor = true;
            this.btnGo.Click += new EventHandler(this.btnGo_Click);
            this.btnGo.MouseDown += new MouseEventHandler(this.btnGo_MouseDown);
            this.btnGo.PreviewKeyDown += new PreviewKeyDownEventHandler(this.btnGo_PreviewKeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(290, 69);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 20);
            this.label1.TabIndex = 22;
            this.label1.Text = "反応時間";
            // 
            // tbKValue
            // 
            this.tbKValue.Location = new System.Drawing.Point(550, 69);
            this.tbKValue.Name = "tbKValue";
            this.tbKValue.Size = new System.Drawing.Size(36, 19);
            this.tbKValue.TabIndex = 26;
            this.tbKValue.KeyPress += new KeyPressEventHandler(this.textBox2_KeyPress);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.label4.Location = new System.Drawing.Point(504, 69);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 20);
            this.label4.TabIndex = 25;
            this.label4.Text = "k = ";
            // 
            // btnOutput
            // 
            this.btnOutput.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnOutput.ForeColor = System.Drawing.Color.Black;
            this.btnOutput.Location = new System.Drawing.Point(12, 471);
            this.btnOutput.Margin = new Padding(2);
            this.btnOutput.Name = "btnOutput";
            this.btnOutput.Size = new System.Drawing.Size(640, 55);
            this.btnOutput.TabIndex = 28;
            this.btnOutput.Text = "出力";
            this.btnOutput.UseVisualStyleBackColor = true;
            this.btnOutput.Click += new EventHandler(this.btnOutput_Click);
            this.btnOutput.MouseDown += new MouseEventHandler(this.btnOutput_MouseDown);
            this.btnOutput.PreviewKeyDown += new PreviewKeyDownEventHandler(this.btnOutput_PreviewKeyDown);
            // 
            // cmbGroup
            // 
            this.cmbGroup.FormattingEnabled = true;
            this.cmbGroup.Location = new System.Drawing.Point(195, 69);
            this.cmbGroup.Name = "cmbGroup";
            this.cmbGroup.Size = new System.Drawing.Size(89, 20);
            this.cmbGroup.TabIndex = 29;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(119, 69);
            this.label5.Margin = new Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(71, 20);
            this.label5.TabIndex = 30;
            this.label5.Text = "グループ";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("MS UI Gothic", 14F);
            this.label6.Location = new System.Drawing.Point(12, 190);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(166, 19);
            this.label6.TabIndex = 31;
            this.label6.Text = "異常値を検出した行";
            // 
            // cmbLatency
            // 
            this.cmbLatency.FormattingEnabled = true;
            this.cmbLatency.Location = new System.Drawing.Point(385, 69);
            this.cmbLatency.Name = "cmbLatency";
            this.cmbLatency.Size = new System.Drawing.Size(94, 20);
            this.cmbLatency.TabIndex = 32;
            // 
            // MainView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(662, 536);
            this.Controls.Add(this.cmbLatency);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmbGroup);
            this.Controls.Add(this.btnOutput);
            this.Controls.Add(this.tbKValue);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnGo);
            this.Controls.Add(this.btnOutputPash);
            this.Controls.Add(this.lbOutPutPush);
            this.Controls.Add(this.txtOutputPash);
            this.Controls.Add(this.btnReadFile);
            this.Controls.Add(this.btnImputPash);
            this.Controls.Add(this.lbInPutPash);
            this.Controls.Add(this.txtInputPash);
            this.Controls.Add(this.cbAllSelect);
            this.Controls.Add(this.dgvOutlier);
            this.Name = "MainView";
            this.Text = "異常値処理";
            this.Load += new EventHandler(this.Form1_Load);
            ((ISupportInitialize)(this.dgvOutlier)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public MainView()
        {
            this.InitializeComponent();

            // Setting both limits to the current size stops the user from resizing the window.
            this.MaximumSize = Size;
            this.MinimumSize = Size;
            // Without the blank new-row line, the grid holds only the rows the model adds, and
            // those rows are what the output reads.
            this.dgvOutlier.AllowUserToAddRows = false;
            this.cmbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbLatency.DropDownStyle = ComboBoxStyle.DropDownList;
            mainCtl = new Controller();
            mainMdl = new Model(mainCtl);

            // Overrides the designer tab indexes so Tab moves through the controls in screen
            // order, from input to output.
            txtInputPash.TabIndex = 0;
            btnImputPash.TabIndex = 1;
            btnReadFile.TabIndex = 2;
            cmbGroup.TabIndex = 3;
            cmbLatency.TabIndex = 4;
            tbKValue.TabIndex = 5;
            btnGo.TabIndex = 6;
            cbAllSelect.TabIndex = 7;
            txtOutputPash.TabIndex = 8;
            btnOutputPash.TabIndex = 9;
            btnOutput.TabIndex = 10;

            tbKValue.Text = "1.5";
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void btnReadFile_Click(object sender, EventArgs e)
        {
            if (this.txtInputPash.Text == "")
            {
                System.Windows.Forms.MessageBox.Show(
                            "ファイルパスを入力してください",
                            "エラー",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            goFlag = false;

            // If the group column list cannot be filled, the latency list is left untouched.
            if (!mainCtl.SelectColumn(this.cmbGroup, this.txtInputPash.Text)) return;
            mainCtl.SelectColumn(this.cmbLatency, this.txtInputPash.Text);
        }

        private void btnGo_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseDown fires before Click, so the validation result set here decides whether the
            // Click that follows does any work.
            goFlag = false;
            if(mainCtl.GoFormInputError(
                this.txtInputPash.Text,
                this.tbKValue.Text,
                this.cmbGroup,
                this.cmbLatency,
                ref goFlag
            ))
            {
                goFlag = false;
                return;
            }

            // Click sets the text back to "GO!" once the grid is filled.
            btnGo.Text = "処理中";
        }

        private void btnGo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // The keyboard path starts with the flag true, while the mouse path starts with it
                // false; in both cases the validator receives it by reference.
                goFlag = true;
                if (mainCtl.GoFormInputError(
                    this.txtInputPash.Text,
                    this.tbKValue.Text,
                    this.cmbGroup,
                    this.cmbLatency,
                    ref goFlag
                ))
                {
                    goFlag = false;
                    return;
                }

                btnGo.Text = "処理中";
            }
        }

        private void btnGo_Click(object sender, EventArgs e)
        {
            // Returns early when validation failed or never ran, for example after a new file was
            // read.
            if (goFlag == false) return;
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // The model receives the controls themselves and reads the selections and the k
                // text from them.
                mainMdl.setDgv(this.dgvOutlier, this.cmbGroup, this.cmbLatency, this.tbKValue);
                this.Cursor = System.Windows.Forms.Cursors.Default;

                btnGo.Text = "GO!";

                // 一度外して付けないとCheckedChangedが呼ばれないため
                cbAllSelect.Checked = false;
                cbAllSelect.Checked = true;

            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            mainCtl.InputValue(e);
        }

        private void textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Passes each key press in the k box to the controller, which gets the event arguments
            // and can act on them.
            mainCtl.InputValue(e);
        }

        private void btnImputPash_Click(object sender, EventArgs e)
        {
            // A new input path makes any earlier Go result invalid.
            goFlag = false;
            this.txtInputPash.Text = mainCtl.FileSelect();
        }

        private void btnOutputPash_Click(object sender, EventArgs e)
        {
            this.txtOutputPash.Text = mainCtl.WindowSelect(this, "出力先を選んでください");
        }

        private void btnOutput_Click(object sender, EventArgs e)
        {
            // Output needs both checks to pass: the controller's check of the folder path and the
            // current goFlag, and the validation stored by MouseDown or Enter.
            if (mainCtl.OutputValidationError(this.txtOutputPash.Text, goFlag) || outPutError) return;
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // Both writers receive the input's base name; for an input path such as
                // C:\d\data.csv this is "data", and the extension is ".csv".
                string inputFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(this.txtInputPash.Text));
                string inputExtension = Path.GetExtension(this.txtInputPash.Text);
                mainMdl.writeErrorFile(this.dgvOutlier, this.txtOutputPash.Text, inputFileName);
                mainMdl.writeMidFile(this.dgvOutlier, this.txtOutputPash.Text, inputFileName, inputExtension);
                this.Cursor = System.Windows.Forms.Cursors.Default;

                btnOutput.Text = "出力!";

                System.Windows.Forms.DialogResult result =
                System.Windows.Forms.MessageBox.Show(
                    "出力フォルダを開きますか？",
                    "処理が完了しました",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Opens the output folder path through the shell.
                    System.Diagnostics.Process.Start(this.txtOutputPash.Text);
                }
                
            }
        }

        private void cbAllSelect_CheckedChanged(object sender, EventArgs e)
        {
            mainCtl.CheckSelectAll(this.cbAllSelect, this.dgvOutlier);
        }

        private void btnOutput_MouseDown(object sender, MouseEventArgs e)
        {
            // Cleared on every press, so a failure from an earlier press does not block this one.
            outPutError = false;
            //goFlagはGOボタンが設定した値のまま残す
            bool inputFlag = goFlag;
            // Only the copy is passed by reference, so anything the validator changes does not
            // reach goFlag.
            if (mainCtl.GoFormInputError(
                this.txtInputPash.Text,
                this.tbKValue.Text,
                this.cmbGroup,
                this.cmbLatency,
                ref inputFlag
            ))
            {
                outPutError = true;
                return;
            }

            btnOutput.Text = "処理中";
        }

        private void btnOutput_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Mirrors the mouse path, so pressing Enter on the focused button is validated in the
            // same way.
            if (e.KeyCode == Keys.Enter)
            {
                outPutError = false;
                //goFlagはGOボタンが設定した値のまま残す
                bool inputFlag = goFlag;
                if (mainCtl.GoFormInputError(
                    this.txtInputPash.Text,
                    this.tbKValue.Text,
                    this.cmbGroup,
                    this.cmbLatency,
                    ref inputFlag
                ))
                {
                    outPutError = true;
                    return;
                }

                btnOutput.Text = "処理中";
            }
        }
    }
}
