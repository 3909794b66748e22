/*
 * Base class for table-backed records, in which every virtual member does nothing or returns null,
 * so subclasses override only what they support.
 */
using DBUtil;

namespace dorvatra.models
{
    public class Model
    {
        public Model() {
            
        }

        public virtual ResultData getGridData(){
            return null;
        }

        public virtual string[] getGridColNames()
        {
            return null;
        }

        public virtual void Select(int id)
        { 
        
        }

        public virtual void Save(int id)
        {
        }

        public virtual void Delete(int id)
        { 
        
        }

        public virtual void Create()
        { }
    }
}
