/*
 * Maps a menu code to a new message edit view. Each of the five listed codes yields its own view
 * type, and any other code, including null, falls through to null.
 */
namespace Ufida.T.SM.UIP
{
    using Ufida.T.SM.Interface;
    using Ufida.T.SM.MessageCenter.DTO;

    public class MessageViewFactory
    {
        public static MessageViewBase CreateInstance(string menuCode)
        {
            switch (menuCode)
            {
                case "SYS2501":
                    return new VoucherMessageEditView();

                case "SYS2510":
                    return new WarningMessageEditView();

                case "SYS2515":
                    return new SearchMessageEditView();

                case "SYS2520":
                    return new IndMessageEditView();

                case "SYS252501":
                    return new SendMessageEditView();
            }
            return null;
        }
    }
}
