using System ;

namespace PrivaDor
{
    /// <summary>
    /// PrivaDorException ‚Í Isam‚ªˆø‚«‹N‚±‚·—áŠO
    /// </summary>
    public class PrivaDorException : Exception 
    {
        /// <summary>
        /// Both codes start at zero in every constructor; callers fill them in after construction.
        /// </summary>
        public int ErrorCode; // Isam‚©‚ç‚Ì–ß‚è’l				
        public int ErrorCode2; // Isam‚©‚ç‚Ì–ß‚è’l(‚Q) BOSˆÈŠO—p


        public PrivaDorException(string msg , Exception inner) : base(msg, inner) 	
		{
            ErrorCode = 0;
            ErrorCode2 = 0;
		}

		public PrivaDorException(string msg) : base(msg) 	
		{	// ´³ÏÀü¸Lª¸Á—p
			ErrorCode = 0;
			ErrorCode2 = 0;
		}

		public PrivaDorException() 			
		{	// ´³ÏÀü¸Lª¸Á—p
			ErrorCode = 0;
			ErrorCode2 = 0;
		}
    }
}
