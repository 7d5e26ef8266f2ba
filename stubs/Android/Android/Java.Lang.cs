// Stand-in for Mono.Android's Java.Lang: the Java object base and Java strings.
namespace Java.Lang
{
    public class Object
    {
    }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value) => this.value = value;

        public override string ToString() => value;
    }
}
