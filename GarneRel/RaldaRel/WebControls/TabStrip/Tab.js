// Client side of TabStrip: hover colours and, in RenderAllTabs mode, switching the visible tab.
// TabStrip sets MouseOverColor, InactiveColor, ActiveColor and setActiveIndex (the first strip's field) on the page; a
// click keeps the active index in the hidden field that its own strip renders after its content panel.
var TabHelper = {
    MouseOverColor: '',
    InactiveColor: '',
    ActiveColor: '',
    setActiveIndex: function (tabIndex) { },

    mouseOver: function (cell) {
        if (cell.className != 'TabActive')
            cell.style.backgroundColor = TabHelper.MouseOverColor;
    },

    mouseOut: function (cell) {
        cell.style.backgroundColor =
            cell.className == 'TabActive' ? TabHelper.ActiveColor : TabHelper.InactiveColor;
    },

    onTabClick: function (cell, tabIndex) {
        // Header cells alternate spacer and tab; the content panel follows the header table.
        var headerTable = cell.parentNode;
        while (headerTable.tagName.toLowerCase() != 'table')
            headerTable = headerTable.parentNode;
        var cells = cell.parentNode.cells;
        for (var i = 1; i < cells.length; i += 2) {
            var active = cells[i] == cell;
            cells[i].className = active ? 'TabActive' : 'TabInactive';
            cells[i].style.backgroundColor = active ? TabHelper.ActiveColor : TabHelper.InactiveColor;
        }
        var canvas = headerTable.nextSibling;
        while (canvas.nodeType != 1)
            canvas = canvas.nextSibling;
        var contentCells = canvas.getElementsByTagName('table')[0].rows[0].cells;
        for (var j = 0; j < contentCells.length; j++)
            contentCells[j].style.display = j == tabIndex ? 'inline' : 'none';
        var hidden = canvas.nextSibling;
        while (hidden.nodeType != 1)
            hidden = hidden.nextSibling;
        hidden.value = tabIndex;
    }
};
