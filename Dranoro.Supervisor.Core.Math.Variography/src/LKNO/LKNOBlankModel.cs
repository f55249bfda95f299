/*
 * Holds a blank-model choice: either a supplied sequence of BlankCell entries marked as a user
 * model, or no cells with both flags false. The third constructor copies the user-model flag, the
 * sub-block flag and the cells directly from an LKNOModelDefinition.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Security;
using Dranoro.Supervisor.Core.Math.Utils;
#endregion
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOBlankModel
    {
        public IEnumerable<BlankCell> UserBlankModel { get; set; }

        public bool IsSubBlock { get; set; }

        public bool IsUserBlankModel { get; set; }

        public LKNOBlankModel() 
        {
  
            UserBlankModel = null;
            IsUserBlankModel = false;
            IsSubBlock = false;
        }

        /// <summary>
        /// Always marks the model as user supplied, even when the given sequence is null or empty.
        /// </summary>
        public LKNOBlankModel(IEnumerable<BlankCell> _userBlankModel, bool _isSubBlock)
        {
            IsUserBlankModel = true;
            UserBlankModel = _userBlankModel;
            IsSubBlock = _isSubBlock;
        }

        public LKNOBlankModel(LKNOModelDefinition _modelDef)
        {
            IsUserBlankModel = _modelDef.IsUserModel;
            IsSubBlock = _modelDef.IsSubBlock;
            UserBlankModel = _modelDef.UserBlankModel;
        }
    }

}
