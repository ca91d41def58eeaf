/*
 * Holds a venue's identity, address parts and optional coordinates. Any field may be null when the
 * source XML lacks it.
 */
using System;

namespace BelviLin.Common.API
{
    public class Venue
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String City { get; set; }
        public String Country { get; set; }
        public String Street { get; set; }
        public String Postcode { get; set; }
        public Double? Latitude { get; set; }
        public Double? Lontitude { get; set; }

    }
}
