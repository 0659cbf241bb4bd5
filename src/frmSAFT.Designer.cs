namespace SAFTv2
{
    public partial class frmSAFT
    {
        private void InitializeComponent()
        {
            this.DataInicial = new System.Windows.Forms.DateTimePicker();
            this.DataFinal = new System.Windows.Forms.DateTimePicker();
            this.btnExportar = new System.Windows.Forms.Button();
            this.BarraV = new System.Windows.Forms.ProgressBar();
            this.lstInfo = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            //
            // DataInicial
            //
            this.DataInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DataInicial.Location = new System.Drawing.Point(12, 12);
            this.DataInicial.Size = new System.Drawing.Size(120, 20);
            //
            // DataFinal
            //
            this.DataFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DataFinal.Location = new System.Drawing.Point(140, 12);
            this.DataFinal.Size = new System.Drawing.Size(120, 20);
            //
            // btnExportar
            //
            this.btnExportar.Location = new System.Drawing.Point(268, 10);
            this.btnExportar.Size = new System.Drawing.Size(104, 24);
            this.btnExportar.Text = "Exportar SAF-T";
            this.btnExportar.Click += new System.EventHandler(this.btnExportar_Click);
            //
            // BarraV
            //
            this.BarraV.Location = new System.Drawing.Point(12, 42);
            this.BarraV.Size = new System.Drawing.Size(360, 16);
            //
            // lstInfo
            //
            this.lstInfo.Location = new System.Drawing.Point(12, 66);
            this.lstInfo.Size = new System.Drawing.Size(360, 186);
            //
            // frmSAFT
            //
            this.ClientSize = new System.Drawing.Size(384, 264);
            this.Controls.Add(this.DataInicial);
            this.Controls.Add(this.DataFinal);
            this.Controls.Add(this.btnExportar);
            this.Controls.Add(this.BarraV);
            this.Controls.Add(this.lstInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.ResumeLayout(false);
        }

        internal System.Windows.Forms.DateTimePicker DataInicial;
        internal System.Windows.Forms.DateTimePicker DataFinal;
        internal System.Windows.Forms.Button btnExportar;
        internal System.Windows.Forms.ProgressBar BarraV;
        internal System.Windows.Forms.ListBox lstInfo;
    }
}
