/*
 * Enumerations for storage locations, media kinds, transfer modes and social sharing targets.
 */
namespace torvemex
{
    /// <summary>
    /// Values are explicit and not contiguous, so an integer such as 3 casts to no named location.
    /// </summary>
    public enum e_StoragePath
    {
        DOCUMENTS = 1,
        LIBRARY = 2,
        CACHE = 4,
        DCIM = 6,
        PICTRUES = 8,
        BACKUP = 18,
    }

    public enum e_MediaType
    {
        JPG = 0,
        PNG = 1,
        MOVIE = 2,
        /// <summary>
        /// UNKNOWN has no explicit value, so it becomes 3, one past MOVIE.
        /// </summary>
        UNKNOWN
    }

    public enum e_Transfer
    {
        ITER_IMAGE = 0,
        ITER_IMAGE2 = 1,
    }


    public enum e_SnsType
    {
		NONE,
        SHARE,
        LINE,
        TW,
        FB,
        IG,
    }
}
