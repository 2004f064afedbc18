/*
 * Declares a result type that exposes a status, and a callback interface that receives such a
 * result.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
