/*
 * Routing effect that Xamarin.Forms maps to a platform effect by its id.
 */
using Xamarin.Forms;

namespace NavWMS.Effects
{
    public class NoKeyboardEffect : RoutingEffect
    {
        public NoKeyboardEffect() : base("NavWMS.Effects.NoKeyboardEffect")
        {
        }
    }
}
