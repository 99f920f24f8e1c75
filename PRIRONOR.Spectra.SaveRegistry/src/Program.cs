/*
 * Parses arguments into the shared Arguments instance, then prints help or saves the registry.
 */
namespace PRIRONOR.Spectra.SaveRegistry
{
    internal static class Program
    {
        public static int Main(string[] args)
        {
            Arguments.Instance.Parse(args);
            if (Arguments.Instance.ShowHelp)
            {
                Arguments.PrintHelp();
            }
            else
            {
                new SaveRegistry().Run();
            }

            // Zero even when a flush fails.
            return 0;
        }
    }
}
