// Stand-in for the retailer's server: runs it alone (dotnet run --project stubs/Server --urls http://127.0.0.1:PORT).
namespace RenroFen.Server;

static class Program
{
    static void Main(string[] args) => RetailerServer.Create(args).Run();
}
