// Stand-in for Mono.Android's Android.Runtime: resource ids need no update here, the app's Resource constants are final.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
