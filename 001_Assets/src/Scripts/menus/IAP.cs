namespace IAP { } // the purchase listener (SeasonPassBook, ChapterSelectionMenu: using IAP) is to be put in this namespace
