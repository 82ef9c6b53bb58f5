namespace WindowsFormsApplication3
{
    /// <summary>
    /// Login result deserialized from the service's JSON; property names must match the response
    /// keys.
    /// </summary>
    public class PacdLoginResponse
    {
        /// <summary>
        /// ログイン成功の場合は OK、ログイン失敗の場合は NG、予期しないエラー発生時は ERROR
        /// </summary>
        public string Result { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Lower-case name kept to match the JSON key; Program copies it into AuthInfo.OcrTypes.
        /// </summary>
        public string ocrTypes { get; set; }


    }
}
