/*
 * Groups six public DataRecord fields, named after the link positions a record header stores.
 */
namespace PrivaDor
{
    public class DataRecordPos_T
    {
        public DataRecord PrevPos;
        public DataRecord NextPos;
        public DataRecord ParentPos;
        public DataRecord LtChildPos;
        public DataRecord GtChildPos;
        public DataRecord ExtRecPos;
    }
}
