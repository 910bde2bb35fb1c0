// Stand-in for MPModel's EErrorCode (the outside MPModel library can't be had here).
namespace MPModel.Enums
{
    public enum EErrorCode
    {
        InternalError,
        ParametersWrong,
        ComDMAError
    }
}
