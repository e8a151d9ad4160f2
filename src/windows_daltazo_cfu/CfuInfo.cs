namespace windows_daltazo_cfu
{
    /// <summary>
    /// Reads the result codes RtkCfu builds as part | stage | step code: the part from
    /// GetPartByIc above bit 12, the stage in bits 8-10 (256 device lookup, 768 unpacking, 1024
    /// adding images, 1280 starting the update) and the step's own code in the low byte.
    /// </summary>
    public static class CfuInfo
    {
        public static int GetPartByIc(DfuApi.IC_PARTNUMBER ic)
        {
            return ((int)ic + 1) << 12;
        }

        /// <summary>
        /// Only a failure to open the endpoint (2) or to read its description (3) when the update
        /// starts is tried again: the device may still be settling. Their message is
        /// "find no device", which the pages match only as the whole text, so the retry notice
        /// does not end the update on the page.
        /// </summary>
        public static bool CheckCanRetry(int result)
        {
            int code = result & 0xFF;
            return (result & 0x700) == 1280 && (code == 2 || code == 3);
        }

        /// <summary>
        /// Maps a failure code onto the texts the About pages act on. 1280 | 6 is the code the
        /// retries give up with.
        /// </summary>
        public static string GetMsgByResult(int result)
        {
            int stage = result & 0x700;
            int code = result & 0xFF;
            if (stage == 256 || (stage == 1280 && code <= 3))
            {
                return "find no device";
            }
            if (stage == 768 || stage == 1024)
            {
                return "update error";
            }
            return "update fail";
        }
    }
}
