using System.Linq;


namespace UniversalConnect.Models;
public interface IPageMemoryModel
{
    /// <summary>
    /// Total means the size of a full page for example 384+33 page header for C22
    /// </summary>
    uint TotalSize { get; }
    /// <summary>
    /// The page size without its header, while TotalSize includes the header.
    /// </summary>
    uint DataSize { get; }
    /// <summary>
    /// Gets the page number for an address
    /// </summary>
    /// <param name="address"></param>
    /// <returns>a ushort value that represents the page number (0 index)</returns>
    ushort PageIndexFromAddress(uint address);
    /// <summary>
    /// Gets the lower and upper address boundaries of a page from a page index
    /// </summary>
    /// <param name="index"></param>
    /// <returns>AddressSpan object that represent to lower and upper boundaries of an address</returns>
    AddressSpan PageAddressFromIndex(ushort index);
    /// <summary>
    /// Gets the data (no page headers!) address interval of the page that contains the address
    /// </summary>
    /// <param name="address"></param>
    /// <returns></returns>
    uint DataAddress(uint address, int delta);
    /// <summary>
    /// True when the address falls in a data area rather than a page header.
    /// </summary>
    bool IsDataAddress(uint address);
    /// <summary>
    /// PageBoundaries spans the whole page; DataBoundaries spans only its data part.
    /// </summary>
    AddressSpan PageBoundaries(uint address);
    AddressSpan DataBoundaries(uint address);
    uint LocalAddress(uint address);
}
