using System.Linq;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;

namespace BelteDor.Business
{
    /// <summary>
    /// Tells whether a knock-for-knock case goes on to the insurer's Lert service.
    /// </summary>
    public class ILertULogic
    {
        private MyContext _context = null;

        public ILertULogic()
        {
            _context = new MyContext();
        }

        /// <summary>
        /// True when the insurer of the owner's task has both Lert and Lert K4K switched on in its
        /// features. No outside service is called.
        /// </summary>
        public bool CheckLertK4KAndLert(Task taskOwner, Task taskParty)
        {
            var insurer = new Repository<Insurer>(_context).Find(t => t.InsID == taskOwner.InsId).FirstOrDefault();
            var feature = insurer != null ? insurer.ConfigFeature : null;
            return feature != null && feature.FeatureLert == true && feature.FeatureLertK4K == true;
        }
    }
}
