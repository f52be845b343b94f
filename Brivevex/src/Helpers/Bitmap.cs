namespace Brivevex.Helpers
{
    /// <summary>
    /// Has no members. Inside Brivevex.Helpers an unqualified Bitmap resolves here, so
    /// System.Drawing.Bitmap is written out in full.
    /// </summary>
    class Bitmap
    {
    }
}
