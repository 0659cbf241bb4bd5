namespace SAFTv2.My
{
    // The VB "My" application object: Arranque reads its CommandLineArgs and Info.ProductName.
    internal static class MyProject
    {
        internal static readonly Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase Application = new Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase();
    }
}
