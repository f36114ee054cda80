/// <summary>
/// Three callbacks, each receiving an id when its modal dialog button is chosen.
/// </summary>
public interface IModalDialogUser
{
    void ModalSelectedButton1(string id);
    void ModalSelectedButton2(string id);
    void ModalSelectedButton3(string id);
}
