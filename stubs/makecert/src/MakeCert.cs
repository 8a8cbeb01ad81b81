// Stand-in for the Windows SDK tool makecert.exe, which Security.X509Certificate.CreateCertificate
// runs. Mono ships a makecert that makes the certificate but does not know "-ss <store>"; this
// program hands every other argument to Mono's own makecert (the one beside the running
// runtime's mscorlib.dll) and then adds the new certificate to the named store itself
// ("-sr currentuser" or "-sr localmachine", current user when not given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace MakeCertStandIn
{
    public class Program
    {
        public static int Main(string[] args)
        {
            List<string> monoArgs = new List<string>();
            string storeName = null;
            StoreLocation location = StoreLocation.CurrentUser;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-ss" && i + 1 < args.Length)
                {
                    storeName = args[++i];
                    continue;
                }
                if (args[i] == "-sr" && i + 1 < args.Length
                    && args[i + 1].Equals("localmachine", StringComparison.OrdinalIgnoreCase))
                {
                    location = StoreLocation.LocalMachine;
                }
                monoArgs.Add(args[i]);
            }

            string monoMakeCert = Path.Combine(
                Path.GetDirectoryName(typeof(object).Assembly.Location), "makecert.exe");
            // A domain of its own: both assemblies are named makecert.
            int result = AppDomain.CreateDomain("makecert").ExecuteAssembly(monoMakeCert, monoArgs.ToArray());
            if (result != 0 || storeName == null || args.Length == 0)
            {
                return result;
            }

            X509Store store = new X509Store(storeName, location);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(new X509Certificate2(args[args.Length - 1]));
            }
            finally
            {
                store.Close();
            }
            return 0;
        }
    }
}
