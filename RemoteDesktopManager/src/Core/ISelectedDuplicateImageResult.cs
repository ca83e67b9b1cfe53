/*
 * Choice made for a duplicate image, held as an int, and whether it applies to all duplicates.
 */
namespace Core
{
    public  interface ISelectedDuplicateImageResult
    {
        int Result { get; set; }
        bool ApplyToAllDuplicates { get; set; }
    }
}
