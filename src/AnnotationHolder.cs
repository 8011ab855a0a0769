/*
 * Contract for objects holding a list of annotation entries, changed one at a time or replaced
 * whole.
 */
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public interface AnnotationHolder
    {
        void AddAnnotation(AnnotationEntry annotation);
        void RemoveAnnotation(AnnotationEntry annotation);
        List<AnnotationEntry> Annotations { get; set; }
    }

}
