// Stand-in for the outside library namespace shugcom: two files import it and use nothing from it.
namespace shugcom
{
    // Marker only, so the namespace exists.
    internal static class Marker
    {
    }
}
