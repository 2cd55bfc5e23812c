using RenderClient.Const;
using System;

namespace RenderClient.Module
{
    public class loginM : BaseModle 
    {
        /// <summary>
        /// Rows left in state 1 (in progress) are reset: analysis rows become -1, and upload and
        /// download rows become 0. If one statement fails, the ones after it are skipped and
        /// nothing is reported.
        /// </summary>
        public void UpdateStart()
        {
            try
            {
                ClearParameters();
                ExecuteNonQuery("UPDATE scenariosanalysis SET start = -1 WHERE start = 1 ");
                ClearParameters();
                ExecuteNonQuery("UPDATE file SET start = 0 WHERE start = 1 ");
                ClearParameters();
                ExecuteNonQuery("UPDATE downfile SET start = 0 WHERE start = 1 ");
                
            }
            catch (Exception EX)
            {
                
            }
        }
    }
}
