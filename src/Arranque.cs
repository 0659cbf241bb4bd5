/*
 * Entry point that accepts exactly eight command-line arguments, checks that the first one is the
 * expected marker, and builds a SQL Server connection string from the next five. It then opens
 * frmSAFT with that connection string plus the database and company values. A wrong argument count
 * or marker shows an error box, and any exception shows its message.
 */
using System;
using System.Collections;
using Microsoft.VisualBasic;

namespace SAFTv2
{
    internal static class Arranque
    {
        [STAThread]
        public static void Main()
        {
            var args = new ArrayList();
            System.Data.SqlClient.SqlConnectionStringBuilder ConnectionString;
            String BaseDados, Empresa;
            try
            {
                // Copies the arguments into a list so they can be counted and indexed by position.
                for (var i = 0; i <= My.MyProject.Application.CommandLineArgs.Count - 1; i++)
                    args.Add(My.MyProject.Application.CommandLineArgs[i]);
                // Exactly eight arguments are needed; with seven or nine, nothing is opened.
                if (args.Count == 8)
                {
                        // acesso por argumentos: args(0) será 'v2.XML.SAFT' (text)
                    if (Convert.ToString(args[0]) == "v2.XML.SAFT")
                    {
                        // args(1)--> SERVER, args(2)--> DATABASE, args(3) --> UID , args(4) -> PWD , args(5) -> Timeout
                        ConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder();
                        ConnectionString["SERVER"] = args[1];
                        ConnectionString["DATABASE"] = args[2];
                        ConnectionString["UID"] = args[3];
                        // Drops the first four characters of the password argument. A value
                        // shorter than four characters makes Substring throw, so the password is
                        // left empty: "abc" gives "", and "abcdef" gives "ef".
                        try
                            { ConnectionString["PWD"] = args[4].ToString().Substring(4);  }                    //tirar o cifrado dos 4 primeiros caracteres.
                        catch (Exception)
                            { ConnectionString["PWD"] = ""; }
                        ConnectionString["Connect Timeout"] = args[5];
                        // args[6] and args[7] go to the form as separate values, not into the
                        // connection string.
                        BaseDados = Convert.ToString(args[6]);
                        Empresa = Convert.ToString(args[7]);
                        System.Windows.Forms.Application.Run(new frmSAFT(ConnectionString.ConnectionString, BaseDados, Empresa));
                    }
                    else
                        Interaction.MsgBox(My.MyProject.Application.Info.ProductName + " - Acesso não autorizado.", MsgBoxStyle.Critical, "Chamada Inválida");
                }
                else
                    Interaction.MsgBox(My.MyProject.Application.Info.ProductName + " - Parametros incompletos.", MsgBoxStyle.Critical, "Validação de entrada");
            }
            catch (Exception ex)
            {
                Interaction.MsgBox("Falha na comunicação:" + ex.Message, MsgBoxStyle.OkOnly, null);
            }

        }        // Main
    }         // Module
}
