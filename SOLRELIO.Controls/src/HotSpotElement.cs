using SOLRELIO.Controls;
using System.Collections.ObjectModel;
