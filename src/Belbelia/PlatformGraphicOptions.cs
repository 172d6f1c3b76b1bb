/*
 * Serializable wrapper around a list of GraphicOption entries.
 */
using System;
using System.Collections.Generic;

namespace Belbelia
{
    [Serializable]
    public class PlatformGraphicOptions
    {
        public List<GraphicOption> options;
    }
}
