using System.Drawing;

/// <summary>
/// Placeholder art: the project holds no icon or busy animation, so both are blank images made here.
/// </summary>
public static class Resources
{
    public static Icon AppIcon()
    {
        return Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }

    public static Image BusyImage()
    {
        return new Bitmap(0x39, 13);
    }
}
