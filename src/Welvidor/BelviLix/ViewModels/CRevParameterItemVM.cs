using System;
using Autodesk.Revit.DB;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A parameter in a list of parameters to choose from: its name (Text1), whether it is an
    /// instance or a type parameter, and the identifier that finds it on any element: a built-in
    /// parameter's enum name, a shared parameter's GUID, else its name.
    /// </summary>
    public class CRevParameterItemVM : SimpleItemVM
    {
        /// <summary>
        /// The item of a parameter found on an element or its type.
        /// </summary>
        public CRevParameterItemVM(Parameter parameter, bool isInstance)
            : this(identifierOf(parameter), parameter.Definition.Name, isInstance)
        {
            parameterInstance = parameter;
        }

        /// <summary>
        /// The item of a parameter known by its identifier only.
        /// </summary>
        public CRevParameterItemVM(string identifier, string name, bool isInstance) : base(name)
        {
            IdentifierString = identifier;
            IsInstance = isInstance;
            Text2 = isInstance ? "Instance" : "Type";
        }

        /// <summary>
        /// The parameter the item was made from, which tells its storage type; null when the item
        /// was made from its identifier.
        /// </summary>
        public Parameter parameterInstance { get; private set; }

        public bool IsInstance { get; private set; }

        public string IdentifierString { get; private set; }

        public override object Clone()
        {
            CRevParameterItemVM clone = new CRevParameterItemVM(IdentifierString, Text1, IsInstance) { parameterInstance = parameterInstance };
            CloneTo(clone);
            return clone;
        }

        public static string identifierOf(Parameter parameter)
        {
            BuiltInParameter builtIn = (parameter.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
            if (builtIn != BuiltInParameter.INVALID)
            {
                return builtIn.ToString();
            }
            return parameter.IsShared ? parameter.GUID.ToString() : parameter.Definition.Name;
        }

        /// <summary>
        /// The element's parameter of the identifier, or null.
        /// </summary>
        public static Parameter find(Element element, string identifier)
        {
            BuiltInParameter builtIn;
            Guid guid;
            if (Enum.TryParse(identifier, out builtIn) && Enum.IsDefined(typeof(BuiltInParameter), builtIn))
            {
                return element.get_Parameter(builtIn);
            }
            return Guid.TryParse(identifier, out guid) ? element.get_Parameter(guid) : element.LookupParameter(identifier);
        }
    }
}
