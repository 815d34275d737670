/*
 * Three field value kinds, Decimal, Int and String, with fixed consecutive integer values.
 */
using System;

namespace Ufida.T.WA.DTO
{
    public enum FieldTypeEnum
    {
        Decimal = 51526,
        Int = 51527,
        String = 51528,
    }
}
