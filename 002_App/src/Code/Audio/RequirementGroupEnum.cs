namespace App.Code.Audio
{
    /// <summary>
    /// Requirement groups for the acoustic quality of a room: A1-A5 by room volume, B2-B5 by room height.
    /// </summary>
    public enum RequirementGroupEnum
    {
        A1,
        A2,
        A3,
        A4,
        A5,
        B2,
        B3,
        B4,
        B5
    }
}
