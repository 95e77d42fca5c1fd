/*
 * Defines reading the device screen brightness and setting it to a float value.
 */
namespace Gallevan.Mobile.Core.Services
{
    public interface IBrightnessService
    {
        void SetBrightness(float brightness);

        float GetCurrentBrightness();
    }
}
