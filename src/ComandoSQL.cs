using System.Data.SqlClient;

namespace SAFTv2
{
    // Keeps the connection and the command timeout that PreencherDocumentos hands it.
    internal class ComandoSQL
    {
        private SqlConnection m_Conn;

        private int m_TimeOut;

        public ComandoSQL(SqlConnection Conn, int TimeOut)
        {
            m_Conn = Conn;
            m_TimeOut = TimeOut;
        }
    }
}
