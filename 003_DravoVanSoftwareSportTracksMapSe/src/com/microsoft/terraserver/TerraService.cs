namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver
{
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Client of the tile web service (SOAP, document/literal). Its address is the
    /// TerraService_Url setting.
    /// </summary>
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "TerraServiceSoap", Namespace = TerraService.Namespace)]
    public class TerraService : SoapHttpClientProtocol
    {
        public const string Namespace = "http://terraserver-usa.com/terraserver/";

        public TerraService()
        {
            Url = global::DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties.Settings.Default.TerraService_Url;
        }

        /// <summary>
        /// The image of one tile (JPEG or PNG bytes); empty when the service has none.
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetTile", RequestNamespace = Namespace, ResponseNamespace = Namespace,
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] GetTile(TileId id)
        {
            object[] results = Invoke("GetTile", new object[] { id });
            return (byte[])results[0];
        }
    }

    /// <summary>
    /// A tile: its theme (1 aerial, 2 topo, 3 relief, 4 urban), its scale, its UTM zone (Scene)
    /// and its column and row in tiles of 200 pixels from the zone's origin.
    /// </summary>
    [XmlType(Namespace = TerraService.Namespace)]
    public class TileId
    {
        public int Theme;
        public Scale Scale;
        public int Scene;
        public int X;
        public int Y;
    }

    /// <summary>
    /// Meters per tile pixel, doubling from one millimeter to sixteen kilometers.
    /// </summary>
    [XmlType(Namespace = TerraService.Namespace)]
    public enum Scale
    {
        Scale1mm, Scale2mm, Scale4mm, Scale8mm, Scale16mm, Scale32mm, Scale63mm, Scale125mm,
        Scale250mm, Scale500mm, Scale1m, Scale2m, Scale4m, Scale8m, Scale16m, Scale32m, Scale64m,
        Scale128m, Scale256m, Scale512m, Scale1km, Scale2km, Scale4km, Scale8km, Scale16km
    }
}
