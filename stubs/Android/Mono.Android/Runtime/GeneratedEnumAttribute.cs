// Stands in for Android.Runtime.GeneratedEnumAttribute, which the usual
// OnRequestPermissionsResult override carries on its grantResults parameter.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
