/*
 * Error details: Title, numeric Status, Detail text, and Errors mapping each key to its list of
 * messages.
 */
using System.Collections.Generic;

namespace SyveTix.Classes
{
    public class RetornoErro
    {
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
        public Dictionary<string,List<string>> Errors { get; set; }
    }
}
