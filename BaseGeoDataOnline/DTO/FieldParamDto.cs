namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// The definition of a field to create: the library's field parameters under the add-in's DTO
    /// namespace.
    /// </summary>
    public class FieldParamDto : IxriNex.Field.FieldParamDto
    {
    }
}
