namespace SOLRELIO.HART
{
    using System.Collections.Generic;

    using SOLRELIO.Configuration;
    using SOLRELIO.Util;

    /// <summary>
    /// This class defines HART parameter tag collection. Collection is used to hold
    /// definitions for HART request, response and extended request, response.
    /// </summary>
    public class HartParameterTagCollection : List<HartParameterTag>
    {
        #region Public Functions

        /// <summary>
        /// This overloaded Find method is used to get HART parameter tag object
        /// by HART parameter tag name.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public HartParameterTag Find(string itemName)
        {
            // Returns the first tag whose Name equals itemName (ordinal, case-sensitive), or null
            // when none matches. The guard rejects null or empty names.
            Guard.StringNotNullOrEmpty(itemName, "ItemName");

            HartParameterTag tag = null;
            // Passing a delegate binds this call to List<T>.Find(Predicate) instead of recursing
            // into this string overload.
            tag = this.Find(delegate(HartParameterTag compareItem)
            {
                return itemName == compareItem.Name;
            });
            return tag;
        }

        /// <summary>
        /// This method is used to get list of HART parameter by group name.
        /// </summary>
        /// <param name="itemName">Group Name</param>
        /// <returns>HartParameterTagCollection</returns>
        public HartParameterTagCollection FindAll(string itemName)
        {
            // Matches on Group, not Name. Returns a new collection that is empty when no tag is in
            // the group. The tags themselves are shared, not copied.
            Guard.StringNotNullOrEmpty(itemName, "ItemName");
            HartParameterTagCollection tags = new HartParameterTagCollection();
            List<HartParameterTag> paramTagList = this.FindAll(delegate(HartParameterTag compareItem)
            {
                return itemName == compareItem.Group;
            });

            if (paramTagList != null)
            {
                foreach (HartParameterTag paramTag in paramTagList)
                {
                    tags.Add(paramTag);
                }
            }
            return tags;
        }

        /// <summary>
        /// This method is to determine if the a ParameterTag is already added to list.
        /// </summary>
        /// <param name="itemName">Parameter Tag Name</param>
        /// <returns>true if found, flase if not</returns>
        public bool Contains(string itemName)
        {
            // Compares by Name through Find above, whereas List<T>.Contains(HartParameterTag)
            // compares the tag object itself.
            Guard.StringNotNullOrEmpty(itemName, "ItemName");

            bool found = false;
            HartParameterTag tag = Find(itemName);
            if (tag != null)
                found = true;
            return found;
        }
        #endregion Public Functions
    }
}
