// SKELETON: compiles only; its issue fills it.
internal static class Program
{
    private static int Main(string[] args)
    {
        System.Console.WriteLine("E not implemented");
        return 1;
    }
}
