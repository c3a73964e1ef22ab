using BelbeDor;
using Belbedor.API.Dto;
using System;
using System.Collections.Generic;

namespace Belbedor.API.Business.SortRelations
{
    internal static class RelationsSorter
    {
        /// <summary>
        /// Sorts relations (unless variant parent comes after variant in list).
        /// If variant parent comes afterwards in the list, the variants get added to the end of the list.
        /// </summary>
        /// <param name="relations"></param>
        /// <param name="sortBy"></param>
        /// <param name="sortDirection"></param>
        public static void Sort(Relations relations, ObjectListSort sortBy, SortDirection sortDirection)
        {
            if (relations == null)
            {
                throw new ArgumentNullException("relations");
            }

            // Items whose variant parent is in the list are grouped under it; all others are
            // sorted as top-level items.
            var parentRelations = new List<Relation>(relations.Count);
            // key = variant parent, value = variants
            var variantRelationsToParents = new Dictionary<int, List<Relation>>();
            ListOfIDs listOfIds = null;
            foreach (Relation relation in relations)
            {
                if (relation.VariantParentID <= 0)
                {
                    parentRelations.Add(relation);
                }
                else
                {
                    if (listOfIds == null)
                    {
                        // The ID list is built once, lazily, only when the first variant is met.
                        listOfIds = relations.ToListOfIDs();
                    }

                    if (listOfIds.Contains(relation.VariantParentID))
                    {
                        // Variants whose parent is absent from the list are treated as top-level
                        // entries so they are never dropped.
                        if (!variantRelationsToParents.ContainsKey(relation.VariantParentID))
                        {
                            variantRelationsToParents.Add(relation.VariantParentID, new List<Relation>());
                        }
                        variantRelationsToParents[relation.VariantParentID].Add(relation);
                    }
                    else
                    {
                        // weird: variant parent is not actually a parent !?
                        parentRelations.Add(relation);
                    }
                }
            }
            
            // now the sorting...
            parentRelations.Sort(new RelationsSortComparer(sortBy, sortDirection).Compare);
            // Each variant group is sorted on its own, with the same order as the parents.
            foreach (var variants in variantRelationsToParents.Values)
            {
                variants.Sort(new RelationsSortComparer(sortBy, sortDirection).Compare);
            }

            // The collection is rebuilt in place: each top-level item is followed directly by its
            // sorted variants, each variant by its own.
            relations.Clear();
            foreach (Relation relation in parentRelations)
            {
                AddWithVariants(relation);
            }

            // A variant's own variants follow it in turn, so a variant of a variant is kept too.
            void AddWithVariants(Relation relation)
            {
                relations.Add(relation);
                if (variantRelationsToParents.ContainsKey(relation.ObjectID))//relation is parent whose variants follows
                {
                    foreach (var variant in variantRelationsToParents[relation.ObjectID])
                    {
                        AddWithVariants(variant);
                    }
                }
            }
        }

   }
}
