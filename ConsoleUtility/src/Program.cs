/*
 * Logs into Nota with command-line credentials, downloads a translation script while showing
 * progress, and saves it as XML at the given path. Main exits early on a wrong argument count or a
 * failed login, each time after a key press; otherwise it blocks on GetTranslation and serializes
 * the returned Script.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NotaManager;

namespace ConsoleUtility
{
	class Program
	{
		static void Main (string[] args)
		{
			var api = new DafaultNotaManager ();
            //check parameters
            if (args.Length != 3)
            {
                Console.WriteLine("Need 3 arguments for processing: ");
                Console.WriteLine("login_on_nota password_on_nota path_to_file");
                Console.ReadKey();
                return;
            }

            string lg = args[0];
            string pas = args[1];
            string path = args[2];

            Console.WriteLine("Your login: {0}", lg);
            // Prints one asterisk per password character, so "abc" shows as "***".
            Console.WriteLine("Your password: {0}", new string('*', pas.Length));
            Console.WriteLine("Your file: {0}", path);

            Console.WriteLine("Starting...");

            Console.WriteLine("Be wary: Aborting or crashing process will lead to what your dowloading progress will be lost!");

            // .Result blocks until login completes. Only ConnectionError and ServerRefuse stop the
            // run; any other status goes on to download.
            var loginResult = api.Login(lg, pas).Result;
            if (loginResult.Status == RequestStatus.ConnectionError)
            {
                Console.WriteLine("Login to Nota unSuccesful! Check your network...");
                Console.ReadKey();
                return;
            }
            if (loginResult.Status == RequestStatus.ServerRefuse)
            {
                Console.WriteLine("Login to Nota unSuccesful! Check your data (login or pass)...");
                Console.ReadKey();
                return;
            }

            Console.WriteLine("Login to Nota succesful! Downloading...");

		    // Blocks until the download finishes; callback receives the progress value as it goes.
		    var script = api.GetTranslation(callback).Result;
            
            XmlSerializer serializer = new XmlSerializer(typeof(Script));

		    // The file is created only after the download returns, and File.Create overwrites any
		    // existing file at path.
		    using (var stream = System.IO.File.Create(path))
		    {
		        serializer.Serialize(stream, script);
		    }

            Console.WriteLine("All done! Press any key to exit...");
            Console.ReadKey();


		}

	    private static void callback(double d)
	    {
	        // "\r" rewinds to the line start so each update overwrites the last; the cast
	        // truncates, so 42.9 shows as 42.
	        Console.Write("\r Proceed: {0}%", (int)d);
	    }
	}
}
