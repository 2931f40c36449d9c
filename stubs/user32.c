/* Stand-in for Windows' user32.dll under Mono: the four functions FrmServer calls. No window manager is rebuilt. */
static int classLong;

int GetClassLong(void *hwnd, int nIndex)
{
    return classLong;
}

int SetClassLong(void *hwnd, int nIndex, int dwNewLong)
{
    int old = classLong;
    classLong = dwNewLong;
    return old;
}

int ReleaseCapture(void)
{
    return 0;
}

void *SendMessage(void *hwnd, int wMsg, int wParam, int lParam)
{
    return 0;
}
