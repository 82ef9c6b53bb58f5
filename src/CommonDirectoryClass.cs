/*
 * Holds one department entry: a name, an ID and untyped data.
 */
using System;

namespace WindowsFormsApplication3
{
    //部署取得クラス
    public class CommonDirectoryClass
    {
        public Object data { get; set; }

        public String name { get; set; }

        public String id { get; set; }
    }
}
