using System;
using System.Collections;

namespace SonucGosterme
{
    static class Program
    {
        /// <summary>
        /// Programın giriş noktası: VakaID KullaniciID IsAcil HizmetID... alır, hizmetleri
        /// AnitEntegrasyon ile kaydeder ve kaydedilen hizmet sayısını yazar.
        /// </summary>
        static void Main(string[] args)
        {
            ArrayList KaydedilecekHizmetler = new ArrayList(args).GetRange(3, args.Length - 3);
            Console.WriteLine(new AnitEntegrasyon().Kaydet(KaydedilecekHizmetler, new Guid(args[0]),
                int.Parse(args[1]), bool.Parse(args[2])));
        }
    }
}
