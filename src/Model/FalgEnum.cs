/*
 * Flag states; Added (1) equals the models' Flag value for unsent rows.
 */
namespace SydeNex.Droid.Model
{
    public enum FalgEnum
    {
        NoAction = 0,
        Added = 1
    }
}
