/*
 * Declares an empty public class with no members.
 */
namespace App.Code
{
    public class IAudioRecorder
    {
    }
}
