/*
 * Switch that attaches a named platform effect to every instance.
 */
namespace GarriNia
{
    public class Switch : Xamarin.Forms.Switch
    {

        public Switch()
        {
            Effects.Add(Xamarin.Forms.Effect.Resolve("Evtalin.BlueSwitchEffect"));
        }
    }
}
