/*
 * Lists board data value types and alignment boundaries measured in bytes.
 */
namespace UniversalConnect.Models;

public enum BoardDataType
{
    TYPE_UC,
    TYPE_US,
    TYPE_SS,
    TYPE_UL,
    TYPE_SL,
    TYPE_FL,
    TYPE_DB,
    TYPE_STR,
    TYPE_DATA,
    TYPE_PLACE_HOLDER,
    TYPE_ENUM
}

public enum AlignmentBoundary : int
{
    bit8Boundary = 1,
    bit16Boundary = 2,
    bit32Boundary = 4,
    bit64Boundary = 8,
    bit128Boundary = 16,
    /// <summary>
    /// The aliases reuse the byte counts above, so WordBoundary equals 4.
    /// </summary>
    BytesBoundary = bit8Boundary,
    ShortBoundary = bit16Boundary,
    WordBoundary = bit32Boundary,
    LongBoundary = bit64Boundary
}
