/*
 * Command-line sample that reads the deployment values of the installed system under one root
 * folder and prints them. It lists each locally deployed component with its version, then the
 * database server and name, the language and the share name. Unless exactly one argument is given,
 * it writes a usage line to standard error and returns 1; otherwise it returns 0.
 */
using System;
using System.IO;
using TrackIt.Deployment.Common;

namespace TrackIt.Deployment.Example
{
    /// <summary>
    /// Reads the installed system under the folder given as the argument and prints its values.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe <system root folder>");
                return 1;
            }

            DeploymentValues values = DeploymentValues.Read(new DirectoryInfo(args[0]));

            foreach (DeployableComponent component in values.LocallyDeployedComponents)
            {
                // Each component is printed through its ToString, followed by the version string
                // held for it.
                Console.WriteLine("{0} {1}", component, values.GetComponentVersionNumber(component));
            }

            Console.WriteLine("Database server: {0}", values.DatabaseServerName);
            Console.WriteLine("Database name: {0}", values.DatabaseName);
            Console.WriteLine("Language: {0}", values.LanguageName);
            Console.WriteLine("Share name: {0}", values.ShareName);
            return 0;
        }
    }
}
