/*
 * Declares LitJson's delegate types for value importers and wrapper factories, plus a struct
 * describing one reflected field or property.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal delegate object ImporterFunc(object input);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }

    public delegate IJsonWrapper WrapperFactory();
}
