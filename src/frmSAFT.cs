/*
 * Builds a SAF-T sales-invoice audit file for the period picked on the form and writes it as XML.
 * The export button calls PreencherDocumentos, which first collects document type ids. For each
 * type it reads that type's documents in the period, first from the invoice tables and then from
 * the current-account tables, and turns each document into an invoice. Each invoice's lines come
 * from PreencherLinhas or PreencherLinhasCC through LerLinhas. Customers whose billing tax number
 * differs from the entity's are appended to the shared Item array, which becomes the MasterFiles
 * items. Type and document queries run on the form's open connection m_Conn, while LerLinhas reads
 * lines through its own connection built from m_Connect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace SAFTv2
{
    public partial class frmSAFT : System.Windows.Forms.Form
    {

        /// <summary>
        /// Fills Docs with one invoice per document in the form's date range and appends extra
        /// customers to Item. It returns true only when both passes finish. The invoice pass runs
        /// before the current-account pass, so Docs.Invoice lists invoice documents first. Docs is
        /// replaced with a new object before any document is read, so whatever the caller passed in
        /// is dropped.
        /// </summary>
        private bool PreencherDocumentos(ref object[] Item, ref SourceDocumentsSalesInvoices Docs)
        {

            bool Resultado = true;

            SourceDocumentsSalesInvoicesInvoice oOperation = null;

            // Running net total of refund documents (TipoCCDoc 1 or 3) that are not cancelled;
            // DocTotalDebit holds the same for all other documents.
            decimal DocTotalCredit = 0;

            decimal DocTotalDebit = 0;

            int LinhaI;

            int TipoDocID;

            int TipoCDoc;

            bool DocIsRefund;

            bool DocReferenciado;

            int DocSAFT;

            string EntNif;

            string EntNifE;

            int EntID;

            Customer Cust;

            int DocID;

            DateTime DocData;

            string strDoc;

            decimal DocTotal;

            decimal TaxAmount;

            decimal ValorMercadoria;

            // Chosen per document from its issue date and copied to every line's TaxPercentage; in
            // the current-account pass it also drives the computed tax.
            decimal TaxRate;

            int DocSituacao;

            string StrTXT;

            int IDTipoDoc;

            // Lists the distinct document types found in current-account rows for entity type 1
            // that link to a document (IdDocumento above zero) and have a SAFT type from 1 to 8;
            // their documents are read from Documento and their lines from LinhaDocumento.
            string FACMSwhere = "SELECT DISTINCT IdTipoDocCC as IdTipoDoc, T.TipoDoc,  T.TipoCCDoc, T.SAFTTipoDoc AS SAFT " +
                " FROM CCORRENTE AS R INNER JOIN TipoDocumento AS T ON R.IdTipoDocCC = T.IdTipoDoc " +
                " WHERE IdDocumento > 0  AND TipoEntidadeCC = 1 AND SAFTTipoDoc IN ( 1,2,3,4,5,6,7,8) ";
            // Lists the types whose current-account rows have at least one line in LINHACCORRENTE.
            // The left join gives a null IdLinhaCC for rows without lines, ISNULL turns that into
            // -1, and the filter drops it. SAFT types 5 and 8 are left out of this pass.
            string FACMSWhere2 = "SELECT DISTINCT IdTipoDocCC as IdTipoDoc, T.TipoDoc,  T.TipoCCDoc, T.SAFTTipoDoc AS SAFT " +
                " FROM CCORRENTE AS R INNER JOIN TipoDocumento AS T ON R.IdTipoDocCC = T.IdTipoDoc " +
                " LEFT JOIN LINHACCORRENTE AS L ON R.IDCC = L.IDCC" +
                " WHERE ISNULL(IdLinhaCC,-1) > 0  AND TipoEntidadeCC = 1 AND SAFTTipoDoc IN ( 1,2,3,4,6,7) ";

            StrTXT = "";

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(m_Connect);

            // The builder returns its default timeout when the connection string sets none, and
            // the same number becomes each command's timeout.
            int iTimeOut = Conversions.ToInteger("" + builder["Connect Timeout"]);

            ComandoSQL oComando = new ComandoSQL(m_Conn, iTimeOut);

            // Each pass counts the documents it writes, and the sum becomes NumberOfEntries.
            int CountFI, CountCC;

            CountFI = 0;

            CountCC = 0;

            DocTotalCredit = 0;

            DocTotalDebit = 0;

            DocID = 0;

            DocSituacao = 0;

            TipoDocID = 0;

            TipoCDoc = 0;

            DocSAFT = 0;

            EntNif = "";

            EntNifE = "";

            Cust = null;

            EntID = 0;

            DocTotal = 0;

            TaxAmount = 0;

            ValorMercadoria = 0;

            // Type ids for the invoice pass and the current-account pass, in the order the type
            // queries return them.
            List<int> TiposFT = new List<int>();

            List<int> TiposCC = new List<int>();

            IDTipoDoc = 0;

            DocReferenciado = false;

            TaxRate = 0;

            SqlDataReader objTipoDoc = null;

            // One command serves every query, so the document queries clear its parameters before
            // adding their own.
            SqlCommand Cmd = m_Conn.CreateCommand();

            strDoc = "";

            try
            {

                // Tipos de Documento em Fatura
                StrTXT = FACMSwhere;

                Cmd.CommandText = StrTXT;
                Cmd.CommandTimeout = iTimeOut;
                Cmd.CommandType = CommandType.Text;
                // Type ids are gathered into a list and the reader closed before the per-type
                // queries run on the same command.
                objTipoDoc = Cmd.ExecuteReader();

                while (objTipoDoc.Read())
                {
                    IDTipoDoc = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdTipoDoc")));

                    TiposFT.Add(IDTipoDoc);
                }

                objTipoDoc.Close();

                Docs = new SourceDocumentsSalesInvoices();

                // The progress bar advances one step per document type, not per document.
                BarraV.Value = 0;

                BarraV.Maximum = TiposFT.Count;

                CountFI = 0;

                for (LinhaI = 0; LinhaI <= TiposFT.Count - 1; LinhaI++)
                {

                    AddInfo("Passar (FT) TipoDocID = " + TiposFT[LinhaI].ToString());

                    // Reads every document of the type issued in the period, together with its
                    // customer. NIFD is the tax number on the document and NIFE the one on the
                    // customer record, both with spaces removed. DataEntrega falls back to the
                    // issue date when the first delivery date is blank, and TotNET is TotDoc minus
                    // TotIva.
                    StrTXT = "SELECT TipoDoc, TipoCCDoc, SAFT, Serie,  IdDocumento, D.IdEntidade, TxtNumDocumento, NumDocumento as Numero, " +
                        "  ISNULL(NomePais,'PT') AS Country,  TotDoc, TotIva, TotDoc - TotIva AS TotNET, " +
                        "  CONVERT(DateTime,DataEmiDocumento,120) as DataEmissao,  " +
                        "  CONVERT(DateTime, CASE WHEN LEN(RTRIM(DataDisp1Documento)) > 0 " +
                        "  THEN DataDisp1Documento ELSE DataEmiDocumento END, 120) As DataEntrega, " +
                        "  InsertDate as RegistoSys, " +
                        "  CONVERT(DateTime,DataCarga,120) as DtCarga, " +
                        "  CONVERT(DateTime,DataDescarga,120) as DtDescarga, " +
                        "  LocalCarga, LocalDescarga, Facturado,   NomeCliente, MoradaCliente, LocalidadeCliente, CPostalCliente, " +
                        "  REPLACE(NContribuinteCliente,' ','') AS NIFD, REPLACE(NCTREntidade,' ','') As NIFE " +
                        " FROM ( SELECT  IdTipoDoc, TipoDoc, CodTipoDoc AS Serie, " +
                        "  TipoCCDoc, SAFTTipoDoc AS SAFT FROM TipoDocumento WHERE IdTipoDoc = @IdTipoDoc ) AS T " +
                        "  INNER JOIN Documento AS D ON T.IdTipoDoc = D.IdTipoDoc " +
                        "  INNER JOIN Cliente AS E ON D.IdEntidade = E.IdEntidade" +
                        "  LEFT JOIN Paises AS P ON CAST(E.PaisEntidade AS INTEGER) = P.IdPais" +
                        " WHERE DataEmiDocumento >= @DataInicial AND DataEmiDocumento <= @DataFinal";

                    Cmd.CommandText = StrTXT;
                    Cmd.CommandTimeout = iTimeOut;
                    Cmd.CommandType = CommandType.Text;
                    Cmd.Parameters.Clear();
                    Cmd.Parameters.AddWithValue("@IdTipoDoc", TiposFT[LinhaI]);
                    // Dates are sent as yyyy-MM-dd text, so only the day part of each picker
                    // counts.
                    Cmd.Parameters.AddWithValue("@DataInicial", this.DataInicial.Value.ToString("yyyy-MM-dd"));
                    Cmd.Parameters.AddWithValue("@DataFinal", this.DataFinal.Value.ToString("yyyy-MM-dd"));
                    objTipoDoc = Cmd.ExecuteReader();

                    BarraV.Value = BarraV.Value + 1;

                    while (objTipoDoc.Read())
                    {
                        // Documentos

                        CountFI = CountFI + 1;

                        oOperation = new SourceDocumentsSalesInvoicesInvoice();

                        DocID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdDocumento")));

                        TipoDocID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TipoDoc")));

                        TipoCDoc = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TipoCCDoc")));

                        // TipoCCDoc 1 and 3 mark refunds. This flag writes line amounts as
                        // CreditAmount and sends the document's net to TotalCredit instead of
                        // TotalDebit.
                        DocIsRefund = (TipoCDoc == 1) | (TipoCDoc == 3);

                        DocSAFT = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("SAFT")));

                        EntNif = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NIFD")));

                        EntNifE = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NIFE")));

                        EntID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdEntidade")));

                        if (Operators.CompareString(EntNif, EntNifE, false) != 0) // Diferente entre pagador e facturar
                        {
                            // When the two tax numbers differ, a one-off customer is built from
                            // the document's own name and address. Its ID joins the entity and
                            // document ids, so entity 12 and document 345 give "12_345", and each
                            // such document adds its own customer to Item.
                            oOperation.CustomerID = EntID.ToString() + "_" + DocID.ToString();
                            Cust = new Customer();
                            Cust.CustomerID = EntID.ToString() + "_" + DocID.ToString();
                            Cust.AccountID = "Desconhecido";
                            Cust.CompanyName = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NomeCliente")));
                            Cust.CustomerTaxID = EntNif;
                            Cust.BillingAddress = new AddressStructure();
                            Cust.BillingAddress.City = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("LocalidadeCliente")));
                            Cust.BillingAddress.AddressDetail = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("MoradaCliente")));
                            Cust.BillingAddress.PostalCode = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("CPostalCliente")));
                            Cust.BillingAddress.Country = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Country")));

                            // Empty IDs and IDs holding "CONS" or "CS" become the generic
                            // consumer number.
                            if (Cust.CustomerTaxID.Trim().Length == 0 | Cust.CustomerTaxID.ToUpper().IndexOf("CONS") >= 0 | Cust.CustomerTaxID.ToUpper().IndexOf("CS") >= 0)
                            {
                                Cust.CustomerTaxID = "999999990";
                            }

                            // Blank name, address, postal code and city are replaced with fixed
                            // placeholder text before the customer is stored.
                            if (Cust.CompanyName.Trim().Length == 0)
                            {
                                Cust.CompanyName = "#Não preenchida no Ficheiro#";
                            }

                            if (Cust.BillingAddress.AddressDetail.Trim().Length == 0)
                            {
                                Cust.BillingAddress.AddressDetail = "#Não preenchido no Ficheiro#";
                            }

                            if (Cust.BillingAddress.PostalCode.Trim().Length == 0)
                            {
                                Cust.BillingAddress.PostalCode = "Desconhecido";
                            }

                            if (Cust.BillingAddress.City.Trim().Length == 0)
                            {
                                Cust.BillingAddress.City = "Desconhecido";
                            }

                            Cust.SelfBillingIndicator = "0";

                            // Item grows by one slot per extra customer. CopyArray keeps the
                            // existing entries, so customers stay in the order their documents
                            // were read.
                            Item = (object[])Utils.CopyArray(Item, new object[Item.Length + 1]);

                            Item[Item.Length - 1] = Cust;
                        }
                        else
                        {
                            // The invoice points at the entity's own id, e.g. "12"; no customer is
                            // added to Item for it in this method.
                            oOperation.CustomerID = EntID.ToString();
                        }

                        // A document type with an inconsistent SAFT setup stops the whole export.
                        if (!ValidoCFGDocSAFT(TipoDocID, TipoCDoc, DocSAFT))
                        {
                            // The open reader is left for the finally block to close.
                            return false;
                        }

                        oOperation.InvoiceType = GetDescritivoDocSAFT(DocSAFT);

                        // The number is the SAFT type, a space, the series, a slash and the
                        // document number, so SAFT 1, series "A" and number 15 give "1 A/15".
                        // Casting to InvoiceType and back leaves the SAFT number unchanged.
                        oOperation.InvoiceNo = ((int)oOperation.InvoiceType).ToString() + " " + Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Serie"))) + "/" + Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Numero")));

                        // strDoc keeps the current document number so the error messages in the
                        // catch blocks can name it.
                        strDoc = oOperation.InvoiceNo;

                        // InvoiceDate is the issue date, while SystemEntryDate comes from the
                        // row's InsertDate.
                        oOperation.InvoiceDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao")));

                        // The delivery date becomes every line's TaxPointDate.
                        DocData = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEntrega")));

                        oOperation.SystemEntryDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("RegistoSys")));

                        oOperation.Hash = "0";

                        // Period is the issue month without padding, e.g. "3" for March.
                        oOperation.Period = Conversions.ToString(Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao"))).Month);

                        // Documents issued on or before the cut-off get a rate of 21 and later
                        // ones get 20. In this pass the rate only reaches the lines'
                        // TaxPercentage; the header tax comes from TotIva.
                        if (DateTime.Compare(Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao"))), new DateTime(2008, 6, 30)) <= 0)
                        {
                            TaxRate = 21;
                        }
                        else
                        {
                            TaxRate = 20;
                        }

                        // ShipTo and ShipFrom are written only when the unload or load place is
                        // not blank, each as a one-element array holding that place and its date.
                        StrTXT = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("LocalDescarga")));
                        if (StrTXT.Trim().Length > 0)
                        {
                            oOperation.ShipTo = new ShippingPointStructure[1];
                            oOperation.ShipTo[0] = new ShippingPointStructure();
                            oOperation.ShipTo[0].DeliveryID = StrTXT;
                            oOperation.ShipTo[0].DeliveryDateSpecified = true;
                            oOperation.ShipTo[0].DeliveryDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DtDescarga")));
                        }

                        StrTXT = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("LocalCarga")));
                        if (StrTXT.Trim().Length > 0)
                        {
                            oOperation.ShipFrom = new ShippingPointStructure[1];
                            oOperation.ShipFrom[0] = new ShippingPointStructure();
                            oOperation.ShipFrom[0].DeliveryID = StrTXT;
                            oOperation.ShipFrom[0].DeliveryDateSpecified = true;
                            oOperation.ShipFrom[0].DeliveryDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DtCarga")));
                        }

                        // Here the tax is read from the header, unlike the current-account pass,
                        // which works it out from the lines.
                        TaxAmount = Conversions.ToDecimal("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TotIva")));

                        DocTotal = Conversions.ToDecimal("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TotDoc")));

                        // Starts as the header net, so TotDoc 123 with TotIva 23 gives 100;
                        // PreencherLinhas then replaces it with the sum of the lines.
                        ValorMercadoria = DocTotal - TaxAmount;

                        oOperation.SelfBillingIndicator = "0";

                        // A property can't be passed by ref, so the lines go through a local and
                        // are copied back afterwards.
                        SourceDocumentsSalesInvoicesInvoiceLine[] Linhas = oOperation.Line;
                        bool LinhasOk = PreencherLinhas(ref Linhas, DocID, DocIsRefund, DocData, ref ValorMercadoria, ref DocReferenciado, TaxRate);
                        oOperation.Line = Linhas;

                        // A failed line read has already shown its own message, and the export
                        // stops here.
                        if (!LinhasOk)
                        {
                            objTipoDoc.Close();
                            return false;
                        }

                        // A header net that differs from the lines only logs an error block, and
                        // the document is still exported. With lines summing 99.50 against a net
                        // of 100, the log shows 100 against 99.50.
                        if (!DocReferenciado)
                        {
                            AddInfo("<ERRO>");
                            AddInfo("    Documento  :" + oOperation.InvoiceNo);
                            AddInfo("    Mercadoria :" + (DocTotal - TaxAmount).ToString("#,##0.000") + "<>" + ValorMercadoria.ToString("#,##0.000"));
                            AddInfo("</ERRO>");
                        }

                        // Totals come from the header, not the lines: TaxPayable is TotIva,
                        // NetTotal is TotDoc minus TotIva, and GrossTotal is TotDoc.
                        oOperation.DocumentTotals = new SourceDocumentsSalesInvoicesInvoiceDocumentTotals();
                        oOperation.DocumentTotals.TaxPayable = TaxAmount;
                        oOperation.DocumentTotals.NetTotal = DocTotal - TaxAmount;
                        oOperation.DocumentTotals.GrossTotal = DocTotal;

                        // Facturado decides the status and whether the document counts toward the
                        // totals.
                        DocSituacao = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Facturado")));

                        // Facturado: 1 is normal, 2 is cancelled, 0 is open and aborts the export.
                        // Any other value keeps status N, set by default, and every document that
                        // is not cancelled adds to TotalCredit or TotalDebit.
                        if (DocSituacao == 2)
                        {
                            oOperation.InvoiceStatus = InvoiceStatus.A;
                        }
                        else
                        {
                            if (DocSituacao == 0)
                            {
                                Interaction.MsgBox("O Documento " + oOperation.InvoiceNo + " está em aberto!" + Constants.vbNewLine + "Processo cancelado.", MsgBoxStyle.OkOnly, null);

                                objTipoDoc.Close();

                                return false;
                            }

                            if (DocIsRefund)
                            {
                                // TotNET is added as read from the header, so a refund of 123
                                // gross with 23 tax adds 100 to the credit total.
                                DocTotalCredit = DocTotalCredit + Conversions.ToDecimal("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TotNET")));
                            }
                            else
                            {
                                DocTotalDebit = DocTotalDebit + Conversions.ToDecimal("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TotNET")));
                            }
                        }

                        // Docs.Invoice grows by one slot per document and keeps the earlier ones;
                        // the first document creates the one-element array.
                        if (Docs.Invoice == null)
                        {
                            Docs.Invoice = new SourceDocumentsSalesInvoicesInvoice[1];
                        }
                        else
                        {
                            Docs.Invoice = (SourceDocumentsSalesInvoicesInvoice[])Utils.CopyArray(Docs.Invoice, new SourceDocumentsSalesInvoicesInvoice[Docs.Invoice.Length + 1]);
                        }

                        Docs.Invoice[Docs.Invoice.Length - 1] = oOperation;
                    }
                    objTipoDoc.Close();
                }

                // Tipos de Documento em Conta-Corrente
                StrTXT = FACMSWhere2;

                Cmd.CommandText = StrTXT;
                Cmd.CommandTimeout = iTimeOut;
                Cmd.CommandType = CommandType.Text;
                objTipoDoc = Cmd.ExecuteReader();

                while (objTipoDoc.Read())
                {
                    // These type ids drive the second pass below.
                    IDTipoDoc = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdTipoDoc")));

                    TiposCC.Add(IDTipoDoc);
                }

                objTipoDoc.Close();

                // One more step per current-account type, as the loop below runs TiposCC.Count times.
                BarraV.Maximum = BarraV.Maximum + TiposCC.Count;

                // CountFI is kept, so NumberOfEntries still includes the invoice pass.
                CountCC = 0;

                for (LinhaI = 0; LinhaI <= TiposCC.Count - 1; LinhaI++)
                {

                    AddInfo("Passar (CC) TipoDocID = " + TiposCC[LinhaI].ToString());

                    // Reads every current-account row of the type issued in the period. TotDoc is
                    // the debit value when TipoLancCC is 1 or 3 and the credit value otherwise.
                    // NIFD is the tax number on the current-account row and NIFE the customer
                    // record's.
                    StrTXT = "SELECT TipoDoc, TipoCCDoc, SAFT, Serie,  IdCC, D.IdEntidade, TxtNumDocCC, NumDocCC as Numero, " +
                        "  ISNULL(NomePais,'PT') AS Country,  " +
                        "  CASE WHEN TipoLancCC IN ( 1, 3) THEN ValorDebCC ELSE ValorCreCC END AS TotDoc, " +
                        "  CONVERT(DateTime,DatEmiDocCC,120) as DataEmissao, InsertDate as RegistoSys, " +
                        "  SituacaoCC,  " +
                        "  D.NomeEntidade, D.MoraEntidade, D.LocaEntidade, D.CPostalEntidade, " +
                        "  REPLACE(D.NCTREntidade,' ','') AS NIFD, REPLACE(E.NCTREntidade,' ','') As NIFE " +
                        " FROM ( SELECT  IdTipoDoc, TipoDoc, CodTipoDoc As Serie, " +
                        "  TipoCCDoc, SAFTTipoDoc AS SAFT FROM TipoDocumento WHERE IdTipoDoc = @IdTipoDoc ) AS T " +
                        "  INNER JOIN CCorrente AS D ON T.IdTipoDoc = D.IdTipoDocCC " +
                        "  INNER JOIN Cliente AS E ON D.IdEntidade = E.IdEntidade" +
                        "  LEFT JOIN Paises AS P ON CAST(E.PaisEntidade AS INTEGER) = P.IdPais" +
                        " WHERE DatEmiDocCC >= @DataInicial AND DatEmiDocCC <= @DataFinal";

                    Cmd.CommandText = StrTXT;
                    Cmd.CommandTimeout = iTimeOut;
                    Cmd.CommandType = CommandType.Text;
                    Cmd.Parameters.Clear();
                    Cmd.Parameters.AddWithValue("@IdTipoDoc", TiposCC[LinhaI]);
                    Cmd.Parameters.AddWithValue("@DataInicial", this.DataInicial.Value.ToString("yyyy-MM-dd"));
                    Cmd.Parameters.AddWithValue("@DataFinal", this.DataFinal.Value.ToString("yyyy-MM-dd"));
                    objTipoDoc = Cmd.ExecuteReader();

                    BarraV.Value = BarraV.Value + 1;

                    while (objTipoDoc.Read())
                    {
                        // Documentos

                        CountCC = CountCC + 1;

                        oOperation = new SourceDocumentsSalesInvoicesInvoice();

                        // DocID here is the current-account row id, which is also the key of its
                        // lines in LINHACCORRENTE.
                        DocID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdCC")));

                        TipoDocID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TipoDoc")));

                        TipoCDoc = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TipoCCDoc")));

                        DocIsRefund = (TipoCDoc == 1) | (TipoCDoc == 3);

                        DocSAFT = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("SAFT")));

                        EntNif = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NIFD")));

                        EntNifE = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NIFE")));

                        EntID = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("IdEntidade")));

                        if (Operators.CompareString(EntNif, EntNifE, false) != 0) // Diferente entre pagador e facturar
                        {
                            // Same one-off customer as in the invoice pass, but with a hyphen in
                            // the ID, e.g. "12-345". The name and address come from the
                            // current-account row.
                            oOperation.CustomerID = EntID.ToString() + "-" + DocID.ToString();

                            Cust = new Customer();
                            Cust.CustomerID = EntID.ToString() + "-" + DocID.ToString();
                            Cust.CompanyName = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("NomeEntidade")));
                            Cust.CustomerTaxID = EntNif;
                            Cust.BillingAddress = new AddressStructure();
                            Cust.BillingAddress.City = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("LocaEntidade")));
                            Cust.BillingAddress.AddressDetail = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("MoraEntidade")));
                            Cust.BillingAddress.PostalCode = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("CPostalEntidade")));
                            Cust.BillingAddress.Country = Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Country")));

                            Item = (object[])Utils.CopyArray(Item, new object[Item.Length + 1]);

                            Item[Item.Length - 1] = Cust;
                        }
                        else
                        {
                            oOperation.CustomerID = EntID.ToString();
                        }

                        if (!ValidoCFGDocSAFT(TipoDocID, TipoCDoc, DocSAFT))
                        {
                            return false;
                        }

                        oOperation.InvoiceType = GetDescritivoDocSAFT(DocSAFT);

                        oOperation.InvoiceNo = ((int)oOperation.InvoiceType).ToString() + " " + Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Serie"))) + "/" + Conversions.ToString("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("Numero")));
                        strDoc = oOperation.InvoiceNo;

                        oOperation.InvoiceDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao")));

                        // The query reads no delivery date in this pass, so lines take the issue
                        // date as their TaxPointDate.
                        DocData = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao")));

                        oOperation.SystemEntryDate = Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("RegistoSys")));

                        oOperation.Hash = "0";

                        oOperation.Period = Conversions.ToString(Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao"))).Month);

                        if (DateTime.Compare(Conversions.ToDate("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("DataEmissao"))), new DateTime(2008, 6, 30)) <= 0)
                        {
                            TaxRate = 21;
                        }
                        else
                        {
                            TaxRate = 20;
                        }

                        // DocTotal is the gross amount. The tax is not read from the database but
                        // worked out from the lines in PreencherLinhasCC.
                        DocTotal = Conversions.ToDecimal("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("TotDoc")));

                        // Starts true because PreencherLinhasCC can only clear it.
                        DocReferenciado = true;

                        SourceDocumentsSalesInvoicesInvoiceLine[] LinhasCC = oOperation.Line;
                        bool LinhasCCOk = PreencherLinhasCC(ref LinhasCC, DocID, DocIsRefund, DocData, DocTotal, ref TaxAmount, TaxRate, ref DocReferenciado);
                        oOperation.Line = LinhasCC;

                        if (!LinhasCCOk)
                        {

                            // Only a tax of -1 means the tax came out above the document total. A
                            // failed line read has already shown its own message, so no second one
                            // appears.
                            if (decimal.Compare(TaxAmount, decimal.MinusOne) == 0)
                            {
                                Interaction.MsgBox("O Documento " + oOperation.InvoiceNo + " Tem valores de IVA e documento incoerentes.", MsgBoxStyle.OkOnly, null);
                            }

                            return false;
                        }

                        // Lines plus computed tax that miss the document total only log an error
                        // block. For example, lines of 100 at 20 give a tax of 20.00, and against
                        // a total of 121 the log shows 121 and 20.
                        if (!DocReferenciado)
                        {
                            AddInfo("<ERRO>");
                            AddInfo("    DocumentoCC  :" + oOperation.InvoiceNo);
                            AddInfo("    Documento :" + DocTotal.ToString("#,##0.000"));
                            AddInfo("    Iva :" + TaxAmount.ToString("#,##0.000"));
                            AddInfo("</ERRO>");
                        }

                        // These totals use the computed tax, so a total of 120 with a tax of 20
                        // gives a NetTotal of 100.
                        oOperation.DocumentTotals = new SourceDocumentsSalesInvoicesInvoiceDocumentTotals();
                        oOperation.DocumentTotals.TaxPayable = TaxAmount;
                        oOperation.DocumentTotals.NetTotal = DocTotal - TaxAmount;
                        oOperation.DocumentTotals.GrossTotal = DocTotal;

                        oOperation.SelfBillingIndicator = "0";

                        DocSituacao = Conversions.ToInteger("" + objTipoDoc.GetValue(objTipoDoc.GetOrdinal("SituacaoCC")));

                        // SituacaoCC below zero marks a cancelled document. Above 20 marks an open
                        // document, which aborts the export. Zero to 20 is a normal document whose
                        // net is added to the credit or debit total.
                        oOperation.InvoiceStatus = InvoiceStatus.N;

                        if (DocSituacao < 0)
                        {
                            oOperation.InvoiceStatus = InvoiceStatus.A;
                        }
                        else
                        {
                            if (DocSituacao > 20)
                            {
                                Interaction.MsgBox("O Documento " + oOperation.InvoiceNo + " está em aberto!" + Constants.vbNewLine + "Processo cancelado.", MsgBoxStyle.OkOnly, null);

                                return false;
                            }

                            if (DocIsRefund)
                            {
                                // The net here is the total minus the computed tax, so 120 minus
                                // 20 adds 100.
                                DocTotalCredit = DocTotalCredit + DocTotal - TaxAmount;
                            }
                            else
                            {
                                DocTotalDebit = DocTotalDebit + DocTotal - TaxAmount;
                            }
                        }

                        if (Docs.Invoice == null)
                        {
                            Docs.Invoice = new SourceDocumentsSalesInvoicesInvoice[1];
                        }
                        else
                        {
                            Docs.Invoice = (SourceDocumentsSalesInvoicesInvoice[])Utils.CopyArray(Docs.Invoice, new SourceDocumentsSalesInvoicesInvoice[Docs.Invoice.Length + 1]);
                        }

                        Docs.Invoice[Docs.Invoice.Length - 1] = oOperation;
                    }
                    objTipoDoc.Close();
                }

                // NumberOfEntries counts every document written, including cancelled ones. The
                // totals only include documents that are not cancelled.
                Docs.NumberOfEntries = Conversions.ToString(CountFI + CountCC);
                // Documents from both passes add to the same two totals.
                Docs.TotalCredit = DocTotalCredit;
                Docs.TotalDebit = DocTotalDebit;
            }
            catch (SqlException e)
            {

                // On any exception the user sees which document was being processed (strDoc), or
                // blank if none had started.
                Resultado = false;

                Interaction.MsgBox("Erro SQL em Documentos(" + strDoc + "):" + e.Message, MsgBoxStyle.OkOnly, null);
            }
            catch (System.Data.DataException e)
            {

                // DataException covers ADO.NET data errors. Other exceptions, such as a column
                // value that fails to convert, fall to the last handler.
                Resultado = false;

                Interaction.MsgBox("Erro DATA em Documentos(" + strDoc + "):" + e.Message, MsgBoxStyle.OkOnly, null);
            }
            catch (Exception e)
            {

                Resultado = false;

                Interaction.MsgBox("Erro em Documento(" + strDoc + "):" + e.Message, MsgBoxStyle.OkOnly, null);
            }
            finally
            {
                // Every way out closes the reader, so the window can export again.
                if (objTipoDoc != null)
                    objTipoDoc.Close();
            }

            // Stays true unless an exception was caught; every other stop returns false directly.
            return Resultado;
        }

        /// <summary>
        /// Kept so that LerLinhas can open its own connections from it.
        /// </summary>
        private string m_Connect;

        /// <summary>
        /// Opened in the constructor and kept open for the form's life; every type and document
        /// query runs on it.
        /// </summary>
        private SqlConnection m_Conn;

        /// <summary>
        /// Shown in the title, written to the header and used in the file name.
        /// </summary>
        private string m_Empresa;

        /// <summary>
        /// The connection is opened while the form is built, so a bad connection string or an
        /// unreachable server fails here, before the window is shown.
        /// </summary>
        public frmSAFT(string Connect, string BaseDados, string Empresa)
        {
            InitializeComponent();
            m_Connect = Connect;
            m_Empresa = Empresa;
            this.Text = My.MyProject.Application.Info.ProductName + " - " + Empresa + " (" + BaseDados + ")";
            m_Conn = new SqlConnection(m_Connect);
            m_Conn.Open();
        }

        private void AddInfo(string Texto)
        {
            // Each message is appended, scrolled into view and repainted, so progress shows while
            // the export runs on the UI thread.
            lstInfo.Items.Add(Texto);
            lstInfo.TopIndex = lstInfo.Items.Count - 1;
            this.Refresh();
        }

        /// <summary>
        /// A document type's setup is consistent when its refund kind (TipoCCDoc 1 or 3) matches
        /// its SAFT type's: NC, TD and DA are the refund types.
        /// </summary>
        private bool ValidoCFGDocSAFT(int TipoDoc, int TipoCCDoc, int SAFT)
        {
            InvoiceType Tipo = GetDescritivoDocSAFT(SAFT);

            // Both sides are booleans and must agree. SAFT 3 with TipoCCDoc 1 gives true on both
            // sides, so the setup is consistent. SAFT 1 with TipoCCDoc 3 gives false against true,
            // so the message is shown and false is returned.
            if ((Tipo == InvoiceType.NC | Tipo == InvoiceType.TD | Tipo == InvoiceType.DA) == (TipoCCDoc == 1 | TipoCCDoc == 3))
            {
                return true;
            }

            Interaction.MsgBox("O Tipo de Documento " + TipoDoc.ToString() + " tem a configuração SAFT incoerente." + Constants.vbNewLine + "Processo cancelado.", MsgBoxStyle.OkOnly, null);

            return false;
        }

        // SAFTTipoDoc 1 to 8 are FT, ND, NC, VD, TV, TD, AA and DA.
        private InvoiceType GetDescritivoDocSAFT(int SAFT)
        {
            // The cast does not check the range, so a SAFT value outside the enum's members passes
            // through as a bare number.
            return (InvoiceType)SAFT;
        }

        /// <summary>
        /// Reads the document's lines. ValorMercadoria comes in as the header's net amount and
        /// goes back as the lines' sum; DocReferenciado says whether the two are equal.
        /// </summary>
        private bool PreencherLinhas(ref SourceDocumentsSalesInvoicesInvoiceLine[] Linhas, int DocID, bool DocIsRefund, DateTime DocData, ref decimal ValorMercadoria, ref bool DocReferenciado, decimal TaxRate)
        {
            decimal Soma;

            // Lines are read in IdLinhaDoc order, so LineNumber follows that order.
            Linhas = LerLinhas("SELECT CodArtigo, DescArtigo, Quantidade, PrecoUnitario, ValorLiquido FROM LinhaDocumento WHERE IdDocumento = @DocID ORDER BY IdLinhaDoc", DocID, DocIsRefund, DocData, TaxRate, out Soma);

            if (Linhas == null)
            {
                return false;
            }

            // The comparison is exact: lines of 60 and 40 match a net of 100, but lines of 60 and
            // 39.99 do not. ValorMercadoria is overwritten either way.
            DocReferenciado = decimal.Compare(Soma, ValorMercadoria) == 0;

            ValorMercadoria = Soma;

            return true;
        }

        /// <summary>
        /// Reads the current-account document's lines, each a description and a net value.
        /// TaxAmount becomes the tax they carry at TaxRate; a tax above DocTotal leaves it at -1
        /// and returns false. DocReferenciado is only cleared, when lines and tax miss DocTotal.
        /// </summary>
        private bool PreencherLinhasCC(ref SourceDocumentsSalesInvoicesInvoiceLine[] Linhas, int DocID, bool DocIsRefund, DateTime DocData, decimal DocTotal, ref decimal TaxAmount, decimal TaxRate, ref bool DocReferenciado)
        {
            decimal Soma;

            // Each current-account line becomes quantity 1, with the line value as both unit price
            // and net amount and an empty product code.
            Linhas = LerLinhas("SELECT '' AS CodArtigo, DescLinhaCC AS DescArtigo, 1 AS Quantidade, ValorLinhaCC AS PrecoUnitario, ValorLinhaCC AS ValorLiquido FROM LINHACCORRENTE WHERE IDCC = @DocID ORDER BY IdLinhaCC", DocID, DocIsRefund, DocData, TaxRate, out Soma);

            if (Linhas == null)
            {
                return false;
            }

            // The tax is the line sum times the rate, rounded to cents, so lines of 100.50 at 20
            // give 20.10.
            TaxAmount = Math.Round(Soma * TaxRate / 100, 2);

            // A total of 15 against a computed tax of 20 sets the tax to -1 and returns false,
            // which the caller turns into a message and an abort.
            if (TaxAmount > DocTotal)
            {
                TaxAmount = decimal.MinusOne;

                return false;
            }

            // Lines of 100 with a tax of 20 match a total of 120. A total of 120.01 clears
            // DocReferenciado, but the method still returns true.
            if (decimal.Compare(Soma + TaxAmount, DocTotal) != 0)
            {
                DocReferenciado = false;
            }

            return true;
        }

        /// <summary>
        /// One SAF-T line per row, numbered from 1, its net amount in CreditAmount for a refund and
        /// DebitAmount otherwise. PreencherDocumentos still holds a reader open on m_Conn, so the
        /// rows are read through a second connection. Returns null after a database error.
        /// </summary>
        private SourceDocumentsSalesInvoicesInvoiceLine[] LerLinhas(string SQL, int DocID, bool DocIsRefund, DateTime DocData, decimal TaxRate, out decimal Soma)
        {
            DataTable Tabela = new DataTable();

            Soma = 0;

            try
            {
                // Fill opens the adapter's own connection and closes it again, so the reader on
                // m_Conn can stay open.
                using (SqlDataAdapter Adaptador = new SqlDataAdapter(SQL, m_Connect))
                {
                    Adaptador.SelectCommand.Parameters.AddWithValue("@DocID", DocID);
                    Adaptador.Fill(Tabela);
                }
            }
            catch (SqlException e)
            {
                Interaction.MsgBox("Erro SQL em Linhas(" + DocID.ToString() + "):" + e.Message, MsgBoxStyle.OkOnly, null);

                return null;
            }

            // An empty result gives an empty array, not null, so a document without lines is
            // exported with no lines and Soma 0.
            SourceDocumentsSalesInvoicesInvoiceLine[] Linhas = new SourceDocumentsSalesInvoicesInvoiceLine[Tabela.Rows.Count];

            for (int i = 0; i <= Linhas.Length - 1; i++)
            {
                DataRow Linha = Tabela.Rows[i];
                Linhas[i] = new SourceDocumentsSalesInvoicesInvoiceLine();
                Linhas[i].LineNumber = (i + 1).ToString();
                Linhas[i].ProductCode = Conversions.ToString("" + Linha["CodArtigo"]);
                Linhas[i].ProductDescription = Conversions.ToString("" + Linha["DescArtigo"]);
                Linhas[i].Quantity = Conversions.ToDecimal(Linha["Quantidade"]);
                Linhas[i].UnitPrice = Conversions.ToDecimal(Linha["PrecoUnitario"]);
                Linhas[i].TaxPointDate = DocData;
                Linhas[i].Description = Linhas[i].ProductDescription;
                Linhas[i].Tax = new Tax();
                Linhas[i].Tax.TaxPercentage = TaxRate;
                Linhas[i].Item = Conversions.ToDecimal(Linha["ValorLiquido"]);
                // Item holds the net amount, and ItemElementName tells the serializer whether to
                // write it as CreditAmount or DebitAmount.
                Linhas[i].ItemElementName = DocIsRefund ? ItemChoiceType.CreditAmount : ItemChoiceType.DebitAmount;
                Soma = Soma + Linhas[i].Item;
            }

            return Linhas;
        }

        // Writes the period's sales invoices to SAFT_<Empresa>_<start>_<end>.xml in the working folder.
        private void btnExportar_Click(object sender, EventArgs e)
        {
            // Starts empty; PreencherDocumentos appends one customer per document whose tax
            // numbers differ.
            object[] Item = new object[0];

            SourceDocumentsSalesInvoices Docs = new SourceDocumentsSalesInvoices();

            // Nothing is written when gathering fails, and the message has already been shown.
            if (!PreencherDocumentos(ref Item, ref Docs))
            {
                return;
            }

            AuditFile Ficheiro = new AuditFile();
            Ficheiro.Header = new Header();
            // Matches the version in the namespace of the generated SAF-T types.
            Ficheiro.Header.AuditFileVersion = "1.04_01";
            Ficheiro.Header.CompanyName = m_Empresa;
            Ficheiro.Header.StartDate = DataInicial.Value.Date;
            Ficheiro.Header.EndDate = DataFinal.Value.Date;
            // DateCreated holds today's date without a time.
            Ficheiro.Header.DateCreated = DateTime.Today;
            Ficheiro.MasterFiles = new MasterFiles();
            Ficheiro.MasterFiles.Items = Item;
            Ficheiro.SourceDocuments = new SourceDocuments();
            Ficheiro.SourceDocuments.SalesInvoices = Docs;

            // The name joins the company with the start and end dates, each written as yyyyMMdd.
            string Nome = "SAFT_" + m_Empresa + "_" + DataInicial.Value.ToString("yyyyMMdd") + "_" + DataFinal.Value.ToString("yyyyMMdd") + ".xml";

            // An existing file of the same name is overwritten, and the text is written in code
            // page 1252.
            using (StreamWriter Escritor = new StreamWriter(Nome, false, Encoding.GetEncoding(1252)))
            {
                new XmlSerializer(typeof(AuditFile)).Serialize(Escritor, Ficheiro);
            }

            // The name is relative, so the file goes to the current working directory; the log
            // shows its full path.
            AddInfo("Ficheiro gravado: " + Path.GetFullPath(Nome));
        }
    }
}
