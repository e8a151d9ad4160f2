namespace windows_daltazo_cfu
{
    /// <summary>
    /// RtkCfu keeps one Hid but calls nothing on it: the device is reached through DfuApi.
    /// </summary>
    public class Hid
    {
    }
}
