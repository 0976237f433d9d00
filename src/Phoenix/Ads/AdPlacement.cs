/*
 * A placement ID and its providers; AdManager uses only the first.
 */
using System.Collections.Generic;
using Phoenix.Ads.AdProviders;

namespace Phoenix.Ads
{

    public class AdPlacement
    {

        public string ID;

        public List<AdProvider> AdProviders;

    }
}
