/*
 * Base contact: ID, name, remark and number list; ToString adds the remark in parentheses when it
 * isn't empty.
 */
using System;
using System.Collections.Generic;

namespace TeamSIPDatevAdapter
{
    public class TfContact
    {
        public string id;
        public string name;
        public string bemerkung;
        public List<Kommunikation> nummern = new List<Kommunikation>();

        public override string ToString()
        {
            if (bemerkung != String.Empty)
                return name + "(" + bemerkung + ")";
            else
                return name;
        }
    }     
}
