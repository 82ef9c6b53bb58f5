/*
 * Lists files under a folder, optionally recursing, whose extension matches any entry in a given
 * list, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WindowsFormsApplication3.Extensions
{
    public static class FileExtensions
    {
        /// <summary>
        /// フォルダ内の、拡張子が指定のいずれかに一致するファイル（大文字小文字は区別しない）
        /// </summary>
        public static IEnumerable<string> GetFilesByExtensions(this string folder, SearchOption searchOption, string[] extensions)
        {
            // Path.GetExtension keeps the leading dot, so list entries need it too, as in ".jpg";
            // a file with no extension yields an empty string.
            return Directory.EnumerateFiles(folder, "*", searchOption)
                .Where(file => extensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase));
        }
    }
}
