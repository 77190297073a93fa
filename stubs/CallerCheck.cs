// Stand-in for the product's hidden-string table. It does not decode anything: it returns the id
// as decimal text, so equal ids still give equal strings (INI keys, view, element and layer names).
public static class CallerCheck
{
    public static string az(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
