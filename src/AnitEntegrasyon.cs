/*
 * Saves a list of services against a case. It reads a connection string from the entry assembly's
 * app.config, finds the newest exchange-rate row for the case's currency, then calls a stored
 * procedure once per service on one open connection. Kaydet returns how many calls affected rows,
 * and the connection is closed on success or failure.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using System.Data.Common;




namespace SonucGosterme
{
    class AnitEntegrasyon
    {

        public int Kaydet(ArrayList KaydedilecekHizmetler, Guid VakaID, int KullaniciID, bool IsAcil)
        {
            int SonucAdet = 0;
            Assembly asm = Assembly.GetEntryAssembly();
            string ExeLocation = Path.GetDirectoryName(asm.Location);
            DataSet DS = new DataSet();
            DS.ReadXml(ExeLocation + "\\app.config");
            // Takes the second column of the first row of the "add" table. The result therefore
            // depends on the attribute order of the first add element, and a missing table throws.
            string HISBaglantiString = DS.Tables["add"].Rows[0][1].ToString();
            SqlConnection Con = new SqlConnection(HISBaglantiString);

            try
            {
                if (Con.State == ConnectionState.Closed || Con.State == ConnectionState.Broken)
                    Con.Open();

                SqlCommand Cmd;
                // Sorting by date descending and taking the top row picks the latest rate for the
                // currency linked to this case.
                Cmd = new SqlCommand("select top 1 k.ID from tbl_doviz_kurlari k inner join " +
                        " tbl_doviz d on k.DovizID=d.ID inner join " +
                        "tbl_hasta_dosya h on d.ID=h.DovizId and h.ID=@prm_hasta_dosya_id " +
                        "order by k.Tarih desc ", Con);

                Cmd.Parameters.Add("@prm_hasta_dosya_id", SqlDbType.UniqueIdentifier);
                Cmd.Parameters["@prm_hasta_dosya_id"].Value = VakaID;

                // If no rate matches, ExecuteScalar yields null and this line throws before any
                // procedure call.
                Guid DovizKurID = new Guid(Cmd.ExecuteScalar().ToString());


                Cmd = new SqlCommand("stp_anit_entegrasyon", Con);
                Cmd.CommandType = CommandType.StoredProcedure;

                Cmd.Parameters.Add("@prm_hasta_dosya_id", SqlDbType.UniqueIdentifier);
                Cmd.Parameters.Add("@prm_islem_id", SqlDbType.UniqueIdentifier);
                Cmd.Parameters.Add("@prm_doviz_kuru_id", SqlDbType.UniqueIdentifier);
                Cmd.Parameters.Add("@prm_kullanici_id", SqlDbType.Int);
                Cmd.Parameters.Add("@prm_is_acil", SqlDbType.Bit);

                // Every parameter except the service id is set once and reused for each call in
                // the loop.
                Cmd.Parameters["@prm_doviz_kuru_id"].Value = DovizKurID;
                Cmd.Parameters["@prm_kullanici_id"].Value = KullaniciID;
                Cmd.Parameters["@prm_hasta_dosya_id"].Value = VakaID;
                Cmd.Parameters["@prm_is_acil"].Value = IsAcil;

                // Each item must be a Guid string. A bad one throws mid-loop, and services saved
                // before it stay saved because no transaction wraps the calls.
                foreach (string item in KaydedilecekHizmetler)
                {
                    Cmd.Parameters["@prm_islem_id"].Value = new Guid(item);

                    // For example, three ids where two calls report affected rows return 2.
                    if (Cmd.ExecuteNonQuery() > 0)
                        SonucAdet++;
                }

                return SonucAdet;
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace, and the finally block still closes
                // the connection.
                throw;
            }
            finally
            {
                Con.Close();
            }

        }
    }

    /// <summary>
    /// Diaog mesajında gösterilecek resim tipini belirlemek için kullanılacak 
    /// enum değeri
    /// </summary>
    public enum MesajTuru
    {
        Bilgi,
        Uyari,
        Soru
    }
    /// <summary>
    /// Programdaki işlemleri yapabilmek için işlemlerin  gerçekleştiği bölümlere atanmış kullanıcı yetkileri
    /// </summary>
    public enum YetkiListesi
    {
        Kimlik_Kayit=1,
        Kimlik_Degisiklik=2,
        Numune_Ekleme=10,
        Numune_Degistirme=11,
        Test_Ekleme=20,
        Test_Silme=21,
        Sonuc_Izleme=50,
        Sonuc_Degistirme=51,
        Sonuc_Onaylama=52,
        HIS_Kabul=60
    }
}
