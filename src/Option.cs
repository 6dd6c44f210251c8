/// <summary>
/// The labels of a two-button prompt; choice stays 0 until a button sets 1 or 2.
/// </summary>
public class Option {
    public string[] options { get; private set; }
    public int choice;

    public Option(string option1, string option2) : this(new string[] { option1, option2 }) { }

    public Option(string[] options) {
        this.options = options;
        choice = 0;
    }
}
