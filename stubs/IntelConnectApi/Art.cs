// Stand-in for the ART access token of the Wi-Fi connect service: an opaque object.
namespace ART
{
    public sealed class Art
    {
        Art() { }

        public static Art Make()
        {
            return new Art();
        }

        public static Art Make(string token)
        {
            return new Art();
        }
    }
}
