/*
 * Holds a MyContext, either newly created or supplied by the caller, plus a class logger; no
 * methods in the class use either of them.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;

namespace BelteDor.Business.Master
{
    public class FeatureLogic
    {
        private MyContext _context = null;
        public FeatureLogic() {
            _context = new MyContext();
        }
        public FeatureLogic(MyContext context) {
            _context = context;
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(FeatureLogic));
    }
}
