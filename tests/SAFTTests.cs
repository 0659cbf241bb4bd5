/*
 * Drives the export window end to end under xUnit. Each test opens the window on January 2024
 * under its own company name and clicks export while a timer closes any message box and reads its
 * text. It then checks the message, the list box, the progress bar or the XML file left in the
 * working directory. Tests that break the data do it with direct SQL inside try blocks and put the
 * rows back in finally. Parallel runs are switched off for the assembly because every test shares
 * one database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SAFTv2.Tests
{
    // Runs against the SQL Server stand-in that tests/run starts with the schema and the sample data;
    // a test that changes the data undoes its change.
    public class SAFTTests
    {
        /// <summary>
        /// The window gets this same string, so it reads exactly the rows the tests change; the
        /// login test alters it only to provoke a refused login.
        /// </summary>
        const string Ligacao = "SERVER=127.0.0.1,14330;DATABASE=SAFT;UID=sa;PWD=segredo;Connect Timeout=15";

        /// <summary>
        /// Every element lookup must be qualified with this namespace, otherwise Element finds
        /// nothing and the string or decimal casts get null.
        /// </summary>
        static readonly XNamespace NS = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01";

        static void Sql(string Texto, params object[] Valores)
        {
            using (SqlConnection Conn = new SqlConnection(Ligacao))
            {
                Conn.Open();
                SqlCommand Cmd = new SqlCommand(Texto, Conn);
                for (int i = 0; i < Valores.Length; i++)
                    Cmd.Parameters.AddWithValue("@p" + i, Valores[i]);
                Cmd.ExecuteNonQuery();
            }
        }

        // The window as Arranque opens it, on January 2024, with no file of that period yet.
        static frmSAFT Janela(string Empresa)
        {
            // File.Delete does not throw on a missing file; clearing it means a later File.Exists
            // reflects only this test's own export.
            File.Delete(Ficheiro(Empresa));
            frmSAFT Form = new frmSAFT(Ligacao, "SAFT", Empresa);
            Form.Show();
            Form.DataInicial.Value = new DateTime(2024, 1, 1);
            Form.DataFinal.Value = new DateTime(2024, 1, 31);
            return Form;
        }

        static string Ficheiro(string Empresa)
        {
            // Relative name, resolved against the current directory, matching the name the export
            // gives the 1 to 31 January 2024 period.
            return "SAFT_" + Empresa + "_20240101_20240131.xml";
        }

        // Clicks the export button; returns the text of the message box that it showed, or null.
        static string Exportar(frmSAFT Form)
        {
            string Texto = null;
            // A Windows Forms timer ticks on the UI thread. A message box's modal loop keeps
            // pumping it, so the tick can close the box that is blocking PerformClick. Texto stays
            // null unless a tick found such a box open.
            Timer Relogio = new Timer { Interval = 100 };
            Relogio.Tick += (s, e) =>
            {
                // ToList copies the open forms first, because closing one changes
                // Application.OpenForms during the loop; any form other than the export window is
                // treated as the box.
                foreach (Form Caixa in Application.OpenForms.Cast<Form>().Where(f => !(f is frmSAFT)).ToList())
                {
                    // If the box type has no such private field, GetField returns null and this
                    // line throws inside the tick.
                    Texto = (string)Caixa.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Caixa);
                    Caixa.Close();
                }
            };
            Relogio.Start();
            // Returns only after the export finishes, including any box the timer closed.
            Form.btnExportar.PerformClick();
            Relogio.Dispose();
            return Texto;
        }

        [Fact]
        public void Arranque_AbreAJanelaLigada_E_RecusaOutraPassword()
        {
            using (frmSAFT Form = Janela("Arranque"))
                Assert.True(Form.Visible);
            // The constructor connects at once, so a bad login surfaces as a SqlException from new
            // rather than later on export.
            SqlException Erro = Assert.Throws<SqlException>(() => new frmSAFT(Ligacao.Replace("segredo", "outra"), "SAFT", "Arranque"));
            Assert.StartsWith("Login failed for user 'sa'.", Erro.Message);
        }

        [Fact]
        public void Exportar_EscreveAsFacturasDoPeriodoComLinhasClientesETotais()
        {
            using (frmSAFT Form = Janela("Amostra"))
            {
                Assert.Null(Exportar(Form));
                // The list entry must match exactly, including the four leading spaces and the
                // colon.
                Assert.Contains("    Documento  :3 NC/1", Form.lstInfo.Items.Cast<string>());
            }
            XDocument Xml = XDocument.Load(Ficheiro("Amostra"));
            List<XElement> Docs = Xml.Descendants(NS + "Invoice").ToList();
            Assert.Equal(new[] { "1 FT/1", "1 FT/2", "1 FT/3", "3 NC/1", "2 ND/1", "6 TD/1" }, Docs.Select(d => (string)d.Element(NS + "InvoiceNo")));
            // Only the third document, 1 FT/3, is cancelled, yet NumberOfEntries below still
            // counts all six.
            Assert.Equal(new[] { "N", "N", "A", "N", "N", "N" }, Docs.Select(d => (string)d.Element(NS + "InvoiceStatus")));
            Assert.All(Docs, d => Assert.Equal("0 1", (string)d.Element(NS + "Hash") + " " + (string)d.Element(NS + "Period")));
            // The extra customers; a tax ID that begins with CONS becomes the consumer's number.
            Assert.Equal(new[] { "2_2 999999990", "2-11 999888777" }, Xml.Descendants(NS + "Customer").Select(c => c.Element(NS + "CustomerID").Value + " " + c.Element(NS + "CustomerTaxID").Value));
            Assert.Equal(new[] { "1", "2_2", "1", "1", "1", "2-11" }, Docs.Select(d => (string)d.Element(NS + "CustomerID")));
            Assert.Equal(new[] { 60m, 40m }, Docs[0].Elements(NS + "Line").Select(l => (decimal)l.Element(NS + "DebitAmount")));
            Assert.Equal(30m, (decimal)Docs[3].Element(NS + "Line").Element(NS + "CreditAmount"));
            Assert.Equal(new[] { 60m, 40m }, Docs[4].Elements(NS + "Line").Select(l => (decimal)l.Element(NS + "DebitAmount")));
            Assert.Equal(6m, (decimal)Docs[5].Element(NS + "DocumentTotals").Element(NS + "TaxPayable"));
            // Every document that is not cancelled adds to the totals, in both passes.
            XElement Vendas = Xml.Descendants(NS + "SalesInvoices").Single();
            Assert.Equal("6", (string)Vendas.Element(NS + "NumberOfEntries"));
            Assert.Equal(100m + 50m + 100m, (decimal)Vendas.Element(NS + "TotalDebit"));
            Assert.Equal(20m + 30m, (decimal)Vendas.Element(NS + "TotalCredit"));
        }

        [Fact]
        public void Exportar_DocumentoEmAbertoEmCadaPassagem_CancelaSemFicheiro_E_AJanelaVoltaAExportar()
        {
            using (frmSAFT Form = Janela("Aberto"))
            {
                try
                {
                    // Opening 1 FT/2 stops the first pass before anything is written.
                    Sql("UPDATE Documento SET Facturado = 0 WHERE IdDocumento = 2");
                    Assert.Equal("O Documento 1 FT/2 está em aberto!\r\nProcesso cancelado.", Exportar(Form));
                    // The invoice is restored first so that the run gets past the first pass and
                    // the second pass meets the open debit note.
                    Sql("UPDATE Documento SET Facturado = 1 WHERE IdDocumento = 2");
                    Sql("UPDATE CCORRENTE SET SituacaoCC = 21 WHERE IDCC = 10");
                    Assert.Equal("O Documento 2 ND/1 está em aberto!\r\nProcesso cancelado.", Exportar(Form));
                    Assert.False(File.Exists(Ficheiro("Aberto")));
                }
                finally
                {
                    Sql("UPDATE Documento SET Facturado = 1 WHERE IdDocumento = 2");
                    Sql("UPDATE CCORRENTE SET SituacaoCC = 0 WHERE IDCC = 10");
                }
                // The same window exports again after two cancellations, so a cancel must leave
                // nothing behind that blocks the next run.
                Assert.Null(Exportar(Form));
                Assert.True(File.Exists(Ficheiro("Aberto")));
            }
        }

        [Fact]
        public void Exportar_ConfiguracaoSAFTOuIvaIncoerentes_CancelaSemFicheiro()
        {
            using (frmSAFT Form = Janela("Incoerente"))
            {
                try
                {
                    Sql("UPDATE TipoDocumento SET TipoCCDoc = 1 WHERE IdTipoDoc = 1");
                    Assert.Equal("O Tipo de Documento 1 tem a configuração SAFT incoerente.\r\nProcesso cancelado.", Exportar(Form));
                    Sql("UPDATE TipoDocumento SET TipoCCDoc = 0 WHERE IdTipoDoc = 1");
                    // A debit of 19 instead of 120 trips the VAT check. Its message lacks the
                    // cancel line, yet the file check after finally shows nothing was written.
                    Sql("UPDATE CCORRENTE SET ValorDebCC = 19 WHERE IDCC = 10");
                    Assert.Equal("O Documento 2 ND/1 Tem valores de IVA e documento incoerentes.", Exportar(Form));
                }
                finally
                {
                    Sql("UPDATE TipoDocumento SET TipoCCDoc = 0 WHERE IdTipoDoc = 1");
                    Sql("UPDATE CCORRENTE SET ValorDebCC = 120 WHERE IDCC = 10");
                }
                Assert.False(File.Exists(Ficheiro("Incoerente")));
            }
        }

        [Fact]
        public void Exportar_MaisTiposEmContaCorrenteQueFacturas_ABarraChegaAoFim()
        {
            using (frmSAFT Form = Janela("Tipos"))
            {
                try
                {
                    // Eleven extra debit-note types, 101 to 111, give the current-account pass
                    // more types than the invoice pass; the bar must still end at its Maximum.
                    for (int Tipo = 101; Tipo <= 111; Tipo++)
                    {
                        // @p0 fills both the type's id and its second column.
                        Sql("INSERT INTO TipoDocumento VALUES (@p0, @p0, 'ND', 0, 2)", Tipo);
                        Sql("INSERT INTO CCORRENTE (IDCC, IdTipoDocCC, IdDocumento, TipoEntidadeCC, IdEntidade, NumDocCC, TipoLancCC, ValorDebCC, DatEmiDocCC, InsertDate, SituacaoCC, NCTREntidade) VALUES (@p0, @p0, 0, 1, 1, 1, 1, 12, '2024-01-30', '2024-01-30 10:00:00', 0, '501234567')", Tipo);
                        Sql("INSERT INTO LINHACCORRENTE VALUES (@p0, @p0, 'Portes', 10)", Tipo);
                    }
                    Assert.Null(Exportar(Form));
                    Assert.Equal(Form.BarraV.Maximum, Form.BarraV.Value);
                }
                finally
                {
                    // Lines are removed before their account rows, and those before their types,
                    // so no row is left pointing at a deleted one.
                    Sql("DELETE FROM LINHACCORRENTE WHERE IDCC > 100");
                    Sql("DELETE FROM CCORRENTE WHERE IDCC > 100");
                    Sql("DELETE FROM TipoDocumento WHERE IdTipoDoc > 100");
                }
                // Six sample documents plus the eleven inserted ones; the file was written before
                // the rows were deleted.
                Assert.Equal(6 + 11, XDocument.Load(Ficheiro("Tipos")).Descendants(NS + "Invoice").Count());
            }
        }
    }
}
