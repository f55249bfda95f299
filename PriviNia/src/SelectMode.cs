namespace PriviNia
{
        /// <summary>
        /// Selection region relative to a drawn boundary; None means no selection, and values
        /// mirror the SM_ names.
        /// </summary>
        public enum SelectMode
        {
            None    = 0,//	SM_NONE,
            Above	= 1,//SM_ABOVE,
            Below	= 2,//SM_BELOW,
            Left	= 3,//SM_LEFT,
            Right	= 4,//SM_RIGHT,
            Rectangle = 5,//SM_RECTANGLE,
            Inside  = 6,//SM_INSIDE,
            Outside = 7 //SM_OUTSIDE
        }
}
