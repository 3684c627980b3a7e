/*
 * Holds a file path, a long size, a creation date and an error message.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceDbFileInfoResult : DtoBase
    {
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public DateTime CreationFileDate { get; set; }
        public string ErrorMessage { get; set; }
    }
}
