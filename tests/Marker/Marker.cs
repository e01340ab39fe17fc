using System.IO;

// Test helper: a managed executable for RALLALIA to start (Mono runs one without a run bit).
// When it runs it adds its own path to ran.txt in its working folder.
static class Marker
{
    static void Main()
    {
        File.AppendAllText("ran.txt", typeof(Marker).Assembly.Location + "\n");
    }
}
