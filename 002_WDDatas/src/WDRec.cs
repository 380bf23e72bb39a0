using System;

namespace WDDatas
{
    using PrivaDor;

    /// <summary>
    /// Base of the dictionary's record classes: holds the DataRecord a record is read from or
    /// written to (the object itself, not a copy).
    /// </summary>
    public abstract class WDRec : IDisposable
    {
        private DataRecord Rec; // データレコード

        public virtual DataRecord getRecord()
        {
            return Rec;
        }

        public virtual void setRecord(DataRecord inRec)
        {
            Rec = inRec;
        }

        public abstract void Write();

        public abstract void Delete();

        public abstract int RecLength();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops the reference: the caller disposes the DataRecord itself.
        /// </summary>
        protected virtual void Dispose(bool p_disposing)
        {
            Rec = null;
        }
    }
}
