<html>
<head>
<title>fenvozo administration - Message</title>
<style>
body { font-family: sans-serif; margin: 1em 2em; }
h1 { font-size: 1.4em; }
.error { color: #b00; margin: .5em 0; }
.toolbar input { margin: 1px; }
table.fields td { padding: 2px 6px; vertical-align: top; }
</style>
</head>
<body>
<h1>Message</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="message_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Error code</td><td><input type="text" name="error_code" value="%error_code%" size="10"></td></tr>
<tr><td>Title</td><td><input type="text" name="title" value="%title%" size="40"></td></tr>
<tr><td>Message</td><td><textarea name="message" rows="4" cols="50">%message%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
