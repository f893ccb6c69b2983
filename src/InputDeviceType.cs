/*
 * Kinds of input device, with Unknown first and so the default value.
 */
namespace Prinetix.Swaperoo
{
    public enum InputDeviceType
    {
        Unknown,
        KeyboardMouse,
        Gamepad,
    }
}
