/*
 * Persists a saved version code and reports whether save data needs clearing. The stored value is
 * compared with zero, and recordVersion writes zero and saves it. After recordVersion,
 * isSaveDataNeedToBeCleared returns false.
 */
using UnityEngine;
using ralderix;
namespace IdleDefense
{
    public class VersionManager : DataGroup
    {
        private const int REQUIRE_VERSION_CODE = 0;
        private IntegerData mCurrentSavedVersionCode;
        public VersionManager(int pId) : base(pId)
        {
            mCurrentSavedVersionCode = addData(IntegerData.create(0));
        }
        public bool isSaveDataNeedToBeCleared()
        {
            return this.mCurrentSavedVersionCode.getValue() < 0;
        }
        public void recordVersion()
        {
            this.mCurrentSavedVersionCode.setValue(0);
            this.mCurrentSavedVersionCode.save();
        }
    }
}
