// Stand-in for MPModel's CMPException (the outside MPModel library can't be had here).
using System;
using MPModel.Enums;

namespace MPModel.Exceptions
{
    public class CMPException : Exception
    {
        public CMPException(EErrorCode errorCode, string source, string method, Exception inner, string detail = null)
            : base(string.Format("{0} in {1}.{2}{3}", errorCode, source, method, detail == null ? string.Empty : ": " + detail), inner)
        {
            ErrorCode = errorCode;
        }

        public EErrorCode ErrorCode { get; private set; }
    }
}
