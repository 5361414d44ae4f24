// Stand-in for the program's hidden string table. The real table hides the program's own strings
// from a reader; they are deliberately not decoded here. Each id gives back a marker made from the
// id itself, such as "<1256>", which no JSON value starts with, so JsonStl leaves values as
// Json.NET parsed them.
namespace StringResources
{
    public static class Table
    {
        public static string wWrsEXe9hG(int id)
        {
            return "<" + id + ">";
        }
    }
}
