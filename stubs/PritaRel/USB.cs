// Plain stand-in for the board and its USB link, which are a device.
namespace UFE_PritaRel.USB
{
    public class UFE_USB
    {
    }
}
