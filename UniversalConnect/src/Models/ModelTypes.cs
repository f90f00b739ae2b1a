namespace UniversalConnect.Models;

// Items of the memory model collections (MemoryModelMagNet) and of IPageMemoryModel; nothing reads
// their contents yet.
public class AddressSpan
{
}

public class PageModel
{
}

public class DeviceModel
{
}

public class OptionModel
{
}
