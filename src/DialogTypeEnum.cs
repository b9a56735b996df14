/*
 * The kinds of dialog listed in DialogTypeInfo; the text and image dialogs share the basic one.
 */
public enum DialogTypeEnum
{
    Baisc,
}
