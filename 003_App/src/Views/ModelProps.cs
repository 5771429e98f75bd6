namespace LorroZo.Core
{
   /// <summary>
   /// The names of model properties, raised in change notifications.
   /// </summary>
   public static class ModelProps
   {
      public const string _text = "Text";
      public const string _lowerlimit = "LowerLimit";
      public const string _agInfluence = "AGInfluence";
   }
}
