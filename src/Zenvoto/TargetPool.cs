using System.Collections.Generic;
using UnityEngine;

namespace Zenvoto
{
    /// <summary>
    /// Hands out shader property ids for temporary render targets. Each Get gives the next id,
    /// "_TargetPool0", "_TargetPool1" and so on; Reset starts again from the first, so one frame's
    /// temporaries reuse the names of the frame before.
    /// </summary>
    public class TargetPool
    {
        private readonly List<int> m_Pool = new List<int>();
        private int m_Current;

        /// <summary>
        /// Ids are looked up once and kept, so later frames do not build the names again.
        /// </summary>
        public int Get()
        {
            if (m_Current == m_Pool.Count)
            {
                m_Pool.Add(Shader.PropertyToID("_TargetPool" + m_Current));
            }

            return m_Pool[m_Current++];
        }

        public void Reset()
        {
            m_Current = 0;
        }
    }
}
