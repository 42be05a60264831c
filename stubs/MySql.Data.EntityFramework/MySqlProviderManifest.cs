// STAND-IN (see MySqlProviderServices.cs): the store types the model's SSDL uses and their EDM
// counterparts.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Only nine store types are declared in this stub; the MySQL provider also declares types
        /// such as tinyint, char, blob and longtext.
        /// </summary>
        const string Manifest = @"<ProviderManifest Namespace=""MySql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""int"" PrimitiveTypeKind=""Int32"" />
<Type Name=""bigint"" PrimitiveTypeKind=""Int64"" />
<Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
<Type Name=""double"" PrimitiveTypeKind=""Double"" />
<Type Name=""decimal"" PrimitiveTypeKind=""Decimal""><FacetDescriptions><Precision Minimum=""1"" Maximum=""65"" DefaultValue=""18"" Constant=""false"" /><Scale Minimum=""0"" Maximum=""30"" DefaultValue=""4"" Constant=""false"" /></FacetDescriptions></Type>
<Type Name=""datetime"" PrimitiveTypeKind=""DateTime""><FacetDescriptions><Precision Minimum=""0"" Maximum=""6"" DefaultValue=""0"" Constant=""false"" /></FacetDescriptions></Type>
<Type Name=""time"" PrimitiveTypeKind=""Time""><FacetDescriptions><Precision Minimum=""0"" Maximum=""6"" DefaultValue=""0"" Constant=""false"" /></FacetDescriptions></Type>
<Type Name=""varchar"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength Minimum=""1"" Maximum=""65535"" DefaultValue=""255"" Constant=""false"" /><Unicode DefaultValue=""true"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
<Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength DefaultValue=""65535"" Constant=""true"" /><Unicode DefaultValue=""true"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
</Types></ProviderManifest>";

        public MySqlProviderManifest() : base(XmlReader.Create(new StringReader(Manifest)))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws in this stub, where the MySQL provider returns its
            // store schema definition and mapping.
            throw new NotSupportedException(informationType);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = StoreTypeNameToEdmPrimitiveType[storeType.EdmType.Name];
            Facet facet;
            switch (edm.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    return storeType.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value is int
                        ? TypeUsage.CreateStringTypeUsage(edm, true, false, (int)facet.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, false);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(edm, (byte)storeType.Facets["Precision"].Value, (byte)storeType.Facets["Scale"].Value);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, null);
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(edm, null);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet facet;
            if (kind == PrimitiveTypeKind.String)
            {
                bool bounded = edmType.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value is int;
                return bounded
                    ? TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, (int)facet.Value)
                    : TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["text"]);
            }
            string name;
            switch (kind)
            {
                case PrimitiveTypeKind.Int32: name = "int"; break;
                case PrimitiveTypeKind.Int64: name = "bigint"; break;
                case PrimitiveTypeKind.Boolean: name = "bool"; break;
                case PrimitiveTypeKind.Double: name = "double"; break;
                case PrimitiveTypeKind.DateTime: name = "datetime"; break;
                case PrimitiveTypeKind.Time: name = "time"; break;
                case PrimitiveTypeKind.Decimal:
                    byte precision = edmType.Facets.TryGetValue("Precision", false, out facet) && facet.Value is byte ? (byte)facet.Value : (byte)18;
                    byte scale = edmType.Facets.TryGetValue("Scale", false, out facet) && facet.Value is byte ? (byte)facet.Value : (byte)4;
                    return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["decimal"], precision, scale);
                // Kinds not listed, such as Binary, throw here, where the MySQL provider maps them
                // to store types.
                default: throw new NotSupportedException(kind.ToString());
            }
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[name]);
        }
    }
}
