/*
 * Extends BlockContainerData with four independent flags, one each for the left, right, top and
 * bottom master columns, each stored as a plain read-write field.
 */
using System.Xml.Serialization;
using System.Web;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace RaldaRel.OpenSource.Core
{
    public class PageBlockContainerData : BlockContainerData
    {
        /// <summary>
        /// All four default to false until set; nothing here checks or combines them.
        /// </summary>
        private bool leftMasterColumnDisabled;
        private bool rightMasterColumnDisabled;
        private bool topMasterColumnDisabled;
        private bool bottomMasterColumnDisabled;

        public bool LeftMasterColumnDisabled
        {
            get { return leftMasterColumnDisabled; }
            set { leftMasterColumnDisabled = value; }
        }

        public bool RightMasterColumnDisabled
        {
            get { return rightMasterColumnDisabled; }
            set { rightMasterColumnDisabled = value; }
        }

        public bool TopMasterColumnDisabled
        {
            get { return topMasterColumnDisabled; }
            set { topMasterColumnDisabled = value; }
        }

        public bool BottomMasterColumnDisabled
        {
            get { return bottomMasterColumnDisabled; }
            set { bottomMasterColumnDisabled = value; }
        }
    }
}
