/*
 * On wake, it caches its image and rect transform, then becomes the radar's shared vision-cone
 * display.
 */
namespace MinimapRadar
{
    public class MRPlayerVisionAngleDisplay : MinimapItemDisplay
    {
        protected override void CustomAwake() {
          base.CustomAwake();
          MinimapRadar.sPlayerVisionAngle = this;
        }
    }
}
