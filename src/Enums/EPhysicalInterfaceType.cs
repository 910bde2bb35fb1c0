/*
 * Kinds of physical interface a device exposes; UcCommon is the zero value.
 */
namespace NORRILIA.Enums
{
    public enum EPhysicalInterfaceType
    {
        UcCommon = 0,
        SpyCommon = 1,
        ContactlessSpy = 2,
        ContactSpy = 3
    }
}
