/*
 * Two toast lengths, short and long, as an enum.
 */
namespace App.Code.Enums
{
    public enum ToastMessageDurationEnum
    {
        Short,
        Long
    }
}
