namespace Solnozo.ReceiveData.Common
{
    /// <summary>
    /// How the form's type is resolved ("Identifikator mode" in [Config] of Settings.ini).
    /// </summary>
    public enum IdentifikatorModes
    {
        FormID,
        ValueMatch,
        NodeExists
    }
}
