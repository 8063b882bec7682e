/*
 * Plain data record for one client entry. Its two image lists start as null, because they have no
 * initializer.
 */
using System.Collections.Generic;

namespace QuanoVio.ViewModal
{
    public class ClientVM
    {
        public int UID { get; set; }
        public int Fk_ClientType { get; set; }
        public int Fk_ClientRecord { get; set; }
        public string ClientType { get; set; }
        public string ClientRecord { get; set; }
        public string Description { get; set; }
        public bool status { get; set; }
        public List<string> ImageName { get; set; }
        public List<byte[]> ImageByte { get; set; }

    }
}
